/*
 * An ErrorState whose description is a scrollable list. Up and down on the active player's pad, or
 * the arrow keys, move the first shown line. Description rebuilds the text from that line to the
 * end on each read.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed class OptionsPanel : ErrorState
{
    static SpriteFont TitleFont;
    int topIndex = 0;
    public readonly string[] Options;

    public OptionsPanel(string title, string[] list) :
        base(title, string.Empty, null)
    {
        Options = list;
    }

    int CurTopIndex
    {
        get { return topIndex; }
        set
        {
            // The top index is clamped so that at least the last five lines stay in view, and with
            // fewer than five options it stays 0. With 8 options it ranges from 0 to 3, so setting
            // it to 5 gives 3.
            int maxIndex = Options.Length < 5 ? 0 : Options.Length - 5;
            topIndex = value;
            if (topIndex < 0)
                topIndex = 0;
            if (topIndex > maxIndex)
                topIndex = maxIndex;
        }
    }

    public override void LoadContent()
    {
        // The font is static and is loaded by the first panel only.
        if (TitleFont == null)
            TitleFont = MainGame.Instance.Content.Load<SpriteFont>("TitleFont");
        base.LoadContent();
    }

    public override void HandleInput(InputState wrap)
    {
        if (wrap.IsButtonPressed(Buttons.DPadDown, MainGame.Instance.ActivePlayer) ||
            wrap.IsButtonPressed(Buttons.LeftThumbstickDown, MainGame.Instance.ActivePlayer) ||
            wrap.IsButtonPressed(Buttons.RightThumbstickDown, MainGame.Instance.ActivePlayer) ||
            wrap.IsKeyPressed(Keys.Down))
            CurTopIndex = CurTopIndex + 1;

        if (wrap.IsButtonPressed(Buttons.DPadUp, MainGame.Instance.ActivePlayer) ||
            wrap.IsButtonPressed(Buttons.LeftThumbstickUp, MainGame.Instance.ActivePlayer) ||
            wrap.IsButtonPressed(Buttons.RightThumbstickUp, MainGame.Instance.ActivePlayer) ||
            wrap.IsKeyPressed(Keys.Up))
            CurTopIndex = CurTopIndex - 1;

        base.HandleInput(wrap);
    }

    public override string Description
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            // Each line gets its own newline, so the text ends with one.
            for (int x = CurTopIndex; x < Options.Length; x++)
                sb.Append(Options[x] + "\n");
            return sb.ToString();
        }
    }

    public override void Draw(GameTime gameTime)
    {
        base.Draw(gameTime);
    }
}
