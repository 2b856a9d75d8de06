/*
 * Abstract base for screens. It holds the on and off transition times, a transition position that
 * starts at 1, popup, exit and focus flags, a screen state and a reference to a ComponentHost.
 */
using Microsoft.Xna.Framework;

public abstract partial class GameScreen {
    private System.TimeSpan transitionOnTime = System.TimeSpan.Zero;
    private System.TimeSpan transitionOffTime = System.TimeSpan.Zero;
    private float transitionPosition = 1;
    private bool isPopup;
    private GameState screenState;
    private bool isExiting;
    private bool otherScreenHasFocus;
    private ComponentHost componentHost;
    protected GameScreen() {
    }

    public System.TimeSpan GetTransitionOnTime() { return transitionOnTime; }
    protected void SetTransitionOnTime(System.TimeSpan value) { transitionOnTime = value; }
    public System.TimeSpan GetTransitionOffTime() { return transitionOffTime; }
    protected void SetTransitionOffTime(System.TimeSpan value) { transitionOffTime = value; }

    /// <summary>
    /// 0 when fully on, 1 when fully off.
    /// </summary>
    public float GetTransitionPosition() { return transitionPosition; }
    public byte GetTransitionAlpha() { return (byte)(255 - transitionPosition * 255); }

    public bool IsPopup() { return isPopup; }
    protected void SetIsPopup(bool value) { isPopup = value; }
    public GameState ScreenState() { return screenState; }
    public bool IsExiting() { return isExiting; }
    public void SetIsExiting(bool exiting) { isExiting = exiting; }
    public ComponentHost GetDrawableMenu() { return componentHost; }
    public void SetDrawableMenu(ComponentHost host) { componentHost = host; }

    public bool IsActive() {
        return !otherScreenHasFocus && (screenState == GameState.TransitionOn || screenState == GameState.Active);
    }

    public virtual void LoadContent() { }
    public virtual void UnloadContent() { }

    /// <summary>
    /// Moves the transition: an exiting screen goes off and is then removed by its host, a covered
    /// screen goes off to Hidden, any other comes on to Active.
    /// </summary>
    public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
        this.otherScreenHasFocus = otherScreenHasFocus;
        if (isExiting) {
            screenState = GameState.TransitionOff;
            if (!UpdateTransition(gameTime, transitionOffTime, 1))
                componentHost.RemoveComponent(this);
        }
        else if (coveredByOtherScreen) {
            screenState = UpdateTransition(gameTime, transitionOffTime, 1) ? GameState.TransitionOff : GameState.Hidden;
        }
        else {
            screenState = UpdateTransition(gameTime, transitionOnTime, -1) ? GameState.TransitionOn : GameState.Active;
        }
    }

    private bool UpdateTransition(GameTime gameTime, System.TimeSpan time, int direction) {
        float delta = time == System.TimeSpan.Zero ? 1 : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
        transitionPosition += delta * direction;
        if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1)) {
            transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
            return false;
        }
        return true;
    }

    public virtual void HandleInput(InputState input) { }

    public virtual void Draw(GameTime gameTime) { }

    /// <summary>
    /// Leaves through TransitionOff; a screen with no off time is removed at once.
    /// </summary>
    public void ExitScreen() {
        if (transitionOffTime == System.TimeSpan.Zero)
            componentHost.RemoveComponent(this);
        else
            isExiting = true;
    }
}
