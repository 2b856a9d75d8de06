/*
 * Menu screen with a centred panel. Entries and title are placed at fixed offsets from Origin, and
 * the selected entry's description is shown as wrapped text with a soft shadow. Title and entry
 * fonts are static and loaded once for all menu screens. Select, cancel and navigation play
 * sounds, and select and cancel also call Haptics.Pulse for the active player. Three virtual hooks
 * let subclasses turn each sound off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class MenuScreen : RenderContext {
    /// <summary>
    /// Entries and title are both positioned relative to this point: entries 400 px left and 120 px
    /// up, title 170 px up.
    /// </summary>
    protected readonly Vector2 Origin = MainGame.Instance.GetCenter();
    private static readonly Vector2 entriesOffset = new Vector2(-400, -120);
    private static readonly Vector2 titleOffset = new Vector2(0, -170);
    public static SpriteFont TitleFont = null;
    public static SpriteFont EntryFont = null;
    private static readonly TextExtensions.TextOptions descriptionOptions = new TextExtensions.TextOptions(false, TextAlign.Center, Color.Black, 0);

    public MenuScreen(string title) : base(title) {
    }

    public override Vector2 GetEntriesPosition() {
        return Origin + entriesOffset;
    }

    public override Vector2 GetTitlePosition() {
        return Origin + titleOffset;
    }

    /// <summary>
    /// Text box for the description, 490 by 300 px, placed from half of GetWidth() and half of GetHeight().
    /// </summary>
    public virtual Rectangle Bounds() {
        return new Rectangle(MainGame.Instance.GetWidth() / 2 - 90, MainGame.Instance.GetHeight() / 2 - 120, 490, 300);
    }

    public override SpriteFont GetFont() {
        return TitleFont;
    }

    public override void LoadContent() {
        // Static fonts are loaded only on first use and then shared by every menu screen.
        if (TitleFont == null) {
            TitleFont = MainGame.Instance.Content.Load<SpriteFont>(StringLookup.Get(-245424542));
        }

        if (EntryFont == null) {
            EntryFont = MainGame.Instance.Content.Load<SpriteFont>(StringLookup.Get(-245417722));
        }

        base.LoadContent();
    }

    public override void Draw(GameTime gameTime) {
        Color panelColor = Color.White * (1 - GetTransitionPosition());

        // The panel texture is centred on Origin by subtracting half its size.
        Vector2 panelOrigin = new Vector2(QuestionScreen.PanelTexture.Width, QuestionScreen.PanelTexture.Height) / 2;

        MainGame.Instance.GetSpriteBatch().Draw(QuestionScreen.PanelTexture, Origin - panelOrigin, panelColor);

        // descriptionOptions is one static object, so its colour is set again before each draw.
        // The shadow pass uses a sixth of GetTransitionAlpha() as alpha, and the text pass below uses the full
        // value.
        descriptionOptions.SetColor(new Color(30, 30, 30, (int)(GetTransitionAlpha() / 6)));

        Rectangle shadowBounds = Bounds();

        // The shadow is offset 2 px right and down.
        shadowBounds.X += 2;
        shadowBounds.Y += 2;

        if (GetSelectedEntry() != null) {
            TextExtensions.DrawWrappedText(MainGame.Instance.GetSpriteBatch(), EntryFont,
                (GetSelectedEntry() as MenuItem).Text(), shadowBounds, descriptionOptions);

            descriptionOptions.SetColor(new Color(30, 30, 30, (int)GetTransitionAlpha()));
            TextExtensions.DrawWrappedText(MainGame.Instance.GetSpriteBatch(), EntryFont,
                (GetSelectedEntry() as MenuItem).Text(), Bounds(), descriptionOptions);
        }

        // Base drawing comes last, so the title and entries appear over the panel and the
        // description.
        base.Draw(gameTime);
    }

    protected override void OnSelectEntry(int index) {
        if (ShouldPlaySelectSound()) {
            // Select and cancel use the same sound, at volume 0.475 and 0.4.
            MainGame.Instance.SoundEffects[StringLookup.Get(-245418634)].Play(0.475f, 0, 0);
        }

        Haptics.Pulse(MainGame.Instance.ActivePlayer);
        base.OnSelectEntry(index);
    }

    protected override void OnCancel() {
        if (ShouldPlayConfirmSound()) {
            MainGame.Instance.SoundEffects[StringLookup.Get(-245418634)].Play(0.4f, 0, 0);
        }

        Haptics.Pulse(MainGame.Instance.ActivePlayer);
        base.OnCancel();
    }

    public override void HandleInput(InputState input) {
        if (CanPlayNavigationSound()) {
            // The navigation sound plays on the press edge, before base input moves the selection.
            if (input.IsUpPressed() || input.IsDownPressed()) {
                MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0, 0);
            }
        }

        base.HandleInput(input);
    }

    protected virtual bool CanPlayNavigationSound() {
        return true;
    }

    protected virtual bool ShouldPlaySelectSound() {
        return true;
    }

    protected virtual bool ShouldPlayConfirmSound() {
        return true;
    }
}
