/*
 * Tracks keyboard and gamepad state for four player slots, with the previous frame kept beside the
 * current one. UpdateStates must be called once per frame before any query, because every press
 * test compares the two frames. Menu actions are built from groups of keys and buttons, and each
 * is offered both for any player and for one given player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

public sealed class InputState {

    /// <summary>
    /// All four arrays are indexed by the PlayerIndex value, 0 to 3.
    /// </summary>
    public readonly KeyboardState[] CurrentKeyboard;

    public readonly GamePadState[] CurrentGamePad;

    public readonly KeyboardState[] PreviousKeyboard;

    public readonly GamePadState[] PreviousGamePad;

    public InputState() {
        CurrentKeyboard = new KeyboardState[4];
        CurrentGamePad = new GamePadState[4];
        PreviousKeyboard = new KeyboardState[4];
        PreviousGamePad = new GamePadState[4];
    }

    public bool IsUpPressed() {
        return IsKeyPressed(Keys.Up) || IsButtonPressed(Buttons.DPadUp) ||
            IsButtonPressed(Buttons.LeftThumbstickUp);
    }

    public bool IsDownPressed() {
        return IsKeyPressed(Keys.Down) || IsButtonPressed(Buttons.DPadDown) ||
            IsButtonPressed(Buttons.LeftThumbstickDown);
    }

    public bool IsSelectPressed() {
        return IsKeyPressed(Keys.Space) || IsKeyPressed(Keys.Enter) ||
            IsButtonPressed(Buttons.A) || IsButtonPressed(Buttons.Start);
    }

    public bool IsBackPressed() {
        return IsKeyPressed(Keys.Escape) || IsButtonPressed(Buttons.B) ||
            IsButtonPressed(Buttons.Back);
    }

    /// <summary>
    /// Differs from IsBackPressed: Start counts here and B does not.
    /// </summary>
    public bool IsCancelPressed() {
        return IsKeyPressed(Keys.Escape) || IsButtonPressed(Buttons.Back) ||
            IsButtonPressed(Buttons.Start);
    }

    public void UpdateStates() {
        for (int index = 0; index < 4; index++) {
            // Current is copied to previous before new polling, so after this call the two arrays
            // hold consecutive frames. Before the first call every state is the default.
            PreviousKeyboard[index] = CurrentKeyboard[index];
            PreviousGamePad[index] = CurrentGamePad[index];

            CurrentKeyboard[index] = Keyboard.GetState((PlayerIndex)index);
            CurrentGamePad[index] = GamePad.GetState((PlayerIndex)index);
        }
    }

    /// <summary>
    /// True if any of the four player slots pressed the key this frame.
    /// </summary>
    public bool IsKeyPressed(Keys key) {
        for (int index = 0; index < 4; index++) {
            if (IsKeyPressed(key, (PlayerIndex)index)) {
                return true;
            }
        }

        return false;
    }

    public bool IsKeyPressed(Keys key, PlayerIndex player) {
        // Pressed means down now and up in the previous frame, so a held key reports true only on
        // its first frame.
        return CurrentKeyboard[(int)player].IsKeyDown(key) && PreviousKeyboard[(int)player].IsKeyUp(key);
    }

    /// <summary>
    /// True if any of the four gamepads pressed the button this frame.
    /// </summary>
    public bool IsButtonPressed(Buttons button) {
        for (int index = 0; index < 4; index++) {
            if (IsButtonPressed(button, (PlayerIndex)index)) {
                return true;
            }
        }

        return false;
    }

    public bool IsButtonPressed(Buttons button, PlayerIndex player) {
        return CurrentGamePad[(int)player].IsButtonDown(button) && PreviousGamePad[(int)player].IsButtonUp(button);
    }

    public bool IsSelectPressed(PlayerIndex player) {
        return IsKeyPressed(Keys.Space, player) || IsKeyPressed(Keys.Enter, player) ||
            IsButtonPressed(Buttons.A, player) || IsButtonPressed(Buttons.Start, player);
    }

    public bool IsBackPressed(PlayerIndex player) {
        return IsKeyPressed(Keys.Escape, player) || IsButtonPressed(Buttons.B, player) || IsButtonPressed(Buttons.Back, player);
    }
}
