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
}
