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
    private static readonly Color messageColor = new Color(20, 20, 20);
    private static readonly TextExtensions.TextOptions messageOptions = new TextExtensions.TextOptions(true, TextAlign.Left, messageColor, -3);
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
        SetTitle(titleText);
        SetMessage(messageText);
        SetCaption(captionText);
        SetTransitionOnTime(System.TimeSpan.FromMilliseconds(400));
        SetTransitionOffTime(System.TimeSpan.FromMilliseconds(160));
        SetIsPopup(true);
        // DefaultFont is read at construction, so it must be set before the first dialog is built
        // or Font stays null.
        Font = DefaultFont;
    }

    /// <summary>
    /// Loads the shared fonts and textures once; DefaultFont must be loaded before the first dialog
    /// is built.
    /// </summary>
    public static void Init() {
        if (DefaultFont == null) {
            DefaultFont = MainGame.Instance.Content.Load<SpriteFont>("GFMildFont");
        }

        if (TitleFont == null) {
            TitleFont = MainGame.Instance.Content.Load<SpriteFont>("TitleFont");
        }

        if (backgroundTexture == null) {
            backgroundTexture = MainGame.Instance.Content.Load<Texture2D>("bg");
        }

        if (buttonTexture == null) {
            buttonTexture = MainGame.Instance.Content.Load<Texture2D>("Arrow");
        }
    }

    public void SetTitle(string value) {
        title = value;
    }

    public void SetMessage(string value) {
        message = value;
    }

    public void SetCaption(string value) {
        caption = value;
    }

    /// <summary>
    /// Text drawn in the content area; the message unless a subclass builds its own.
    /// </summary>
    public virtual string Description {
        get { return message; }
    }

    /// <summary>
    /// Title rectangle, relative to the panel's anchor.
    /// </summary>
    protected virtual Rectangle GetBounds() {
        return titleBounds;
    }

    /// <summary>
    /// Message rectangle, placed at GetContentOffset() from the panel's anchor.
    /// </summary>
    protected virtual Rectangle GetContentArea() {
        return messageBounds;
    }

    /// <summary>
    /// The message starts below the title.
    /// </summary>
    protected virtual Vector2 GetContentOffset() {
        return new Vector2(0, GetBounds().Bottom);
    }

    protected virtual Vector2 GetAnchorOffset() {
        return Vector2.Zero;
    }

    protected virtual Vector2 BackgroundSize() {
        return new Vector2(backgroundTexture.Width, backgroundTexture.Height);
    }

    /// <summary>
    /// The panel, BackgroundSize() centred on the screen.
    /// </summary>
    protected virtual Rectangle BackgroundArea() {
        Vector2 position = MainGame.Instance.GetCenter() - BackgroundSize() / 2;
        return new Rectangle((int)position.X, (int)position.Y, (int)BackgroundSize().X, (int)BackgroundSize().Y);
    }

    /// <summary>
    /// Loads the shared assets if needed, and the caption's texture through the static cache.
    /// </summary>
    public override void LoadContent() {
        Init();

        if (!isLoaded) {
            if (caption != null) {
                if (!textureCache.ContainsKey(caption)) {
                    textureCache.Add(caption, MainGame.Instance.Content.Load<Texture2D>(caption));
                }

                texture = textureCache[caption];
            }

            isLoaded = true;
        }

        base.LoadContent();
    }

    public override void HandleInput(InputState input) {
        if (input.IsSelectPressed()) {
            ExitScreen();
        }
    }

    public override void Draw(GameTime gameTime) {
        SpriteBatch spriteBatch = MainGame.Instance.GetSpriteBatch();
        float alpha = 1 - GetTransitionPosition();
        Rectangle area = BackgroundArea();
        // Title, icon and message are laid out from the panel's top left corner, moved by the anchor.
        Vector2 anchor = MainGame.Instance.GetCenter() - BackgroundSize() / 2 + GetAnchorOffset();

        spriteBatch.Draw(backgroundTexture, area, Color.White * alpha);
        // The button in the bottom right corner shows that select closes the dialog.
        spriteBatch.Draw(buttonTexture, new Vector2(area.Right - buttonTexture.Width, area.Bottom - buttonTexture.Height), Color.White * alpha);

        Rectangle titleArea = GetBounds();
        titleArea.Offset((int)anchor.X, (int)anchor.Y);

        if (texture != null) {
            // The icon fills the height of the title row at its right end, and the title wraps
            // before it.
            int iconWidth = texture.Width * titleArea.Height / texture.Height;
            spriteBatch.Draw(texture, new Rectangle(titleArea.Right - iconWidth, titleArea.Y, iconWidth, titleArea.Height), Color.White * alpha);
            titleArea.Width -= iconWidth;
        }

        titleOptions.SetColor(MainGame.Instance.AlertColor * alpha);
        TextExtensions.DrawWrappedText(spriteBatch, TitleFont, title, titleArea, titleOptions);

        Rectangle messageArea = GetContentArea();
        Vector2 messagePosition = anchor + GetContentOffset();
        messageArea.Offset((int)messagePosition.X, (int)messagePosition.Y);
        messageOptions.SetColor(messageColor * alpha);
        TextExtensions.DrawWrappedText(spriteBatch, Font, Description, messageArea, messageOptions);
    }
}
