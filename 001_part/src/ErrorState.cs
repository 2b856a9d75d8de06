/*
 * Message dialog screen that carries a title, a message and a caption, and lays them out in fixed
 * title and message rectangles. Its fonts, textures and texture cache are static, so one copy is
 * shared by every instance and subclass, such as the credits screen. Each instance takes
 * DefaultFont when it is built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public partial class ErrorState : GameScreen {
    public SpriteFont Font;
    private static readonly Rectangle titleBounds = new Rectangle(35, 18, 880, 155);
    private static readonly Rectangle messageBounds = new Rectangle(40, 0, 880, 310);
    private static readonly TextExtensions.TextOptions titleOptions = new TextExtensions.TextOptions(true, TextAlign.Left, MainGame.Instance.AlertColor, 0);
    private static readonly TextExtensions.TextOptions messageOptions = new TextExtensions.TextOptions(true, TextAlign.Left, messageColor, -3);
    private static readonly Color messageColor = new Color(20, 20, 20);
    private static Texture2D backgroundTexture = null;
    private static Texture2D buttonTexture = null;
    public static SpriteFont TitleFont = null;
    public static SpriteFont DefaultFont = null;
    /// <summary>
    /// Static cache keyed by string and shared by all dialogs, so a texture stored here is reused
    /// by every later instance.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, Texture2D> textureCache = new System.Collections.Generic.Dictionary<string, Texture2D>();
    private Texture2D texture;
    private bool isLoaded;
    private string title;
    private string message;
    private string caption;
    public ErrorState(string titleText, string messageText, string captionText) {
        dk(titleText);
        dl(messageText);
        dm(captionText);
        cq(System.TimeSpan.FromMilliseconds(400));
        cr(System.TimeSpan.FromMilliseconds(160));
        cq(true);
        // DefaultFont is read at construction, so it must be set before the first dialog is built
        // or Font stays null.
        Font = DefaultFont;
    }
}
