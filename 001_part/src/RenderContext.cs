/*
 * Base for vertical menus. It keeps a list of entries and a selected index, and moves that index
 * with wraparound on up and down input. Select activates the current entry and back cancels. Each
 * frame, Update lets every entry fade its highlight. Draw stacks the entries from a start
 * position, slides them and the title with the squared transition value, and draws the title
 * twice, once as a shadow and once on top. Subclasses change the placement, colour, font and scale
 * through the virtual getters.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class RenderContext : GameScreen {
    /// <summary>
    /// Index into entries that HandleInput wraps at both ends, so in a non-empty list it stays
    /// between 0 and Count - 1.
    /// </summary>
    protected int SelectedIndex;
    List<IMenuItem> entries = new List<IMenuItem>();
    string menuTitle;

    public RenderContext(string title) {
        SetMenuTitle(title);
        SetTransitionOnTime(System.TimeSpan.FromSeconds(0.5));
        SetTransitionOffTime(System.TimeSpan.FromSeconds(0.5));
    }

    public string GetMenuTitle() {
        return menuTitle;
    }

    protected void SetMenuTitle(string title) {
        menuTitle = title;
    }

    protected IList<IMenuItem> GetEntries() {
        return entries;
    }

    public IMenuItem GetSelectedEntry() {
        // An empty list gives null rather than indexing into it, and callers check for null before
        // drawing a description.
        if (GetEntries().Count < 1) {
            return null;
        }

        return GetEntries()[SelectedIndex];
    }

    public override void HandleInput(InputState input) {
        if (input.IsUpPressed()) {
            SelectedIndex--;

            // Wraps at the top: pressing up at index 0 of a five-entry list moves to 4.
            if (SelectedIndex < 0) {
                SelectedIndex = entries.Count - 1;
            }
        }

        if (input.IsDownPressed()) {
            SelectedIndex++;

            if (SelectedIndex >= entries.Count) {
                SelectedIndex = 0;
            }
        }

        // If select and back arrive in the same frame, select wins and back is ignored.
        if (input.IsSelectPressed()) {
            OnSelectEntry(SelectedIndex);
        } else if (input.IsBackPressed()) {
            OnCancel();
        }
    }

    protected virtual void OnSelectEntry(int index) {
        entries[SelectedIndex].Activate();
    }

    protected virtual void OnCancel() {
        ExitScreen();
    }

    /// <summary>
    /// Has the EventHandler signature, so it can be attached to an entry's selected event to close
    /// the menu when that entry is chosen.
    /// </summary>
    protected void HandleEntryClicked(object sender, System.EventArgs e) {
        OnCancel();
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        for (int index = 0; index < entries.Count; index++) {
            // An entry is highlighted only when IsActive() is true and its index matches.
            bool isSelected = IsActive() && index == SelectedIndex;

            entries[index].Update(this, isSelected, gameTime);
        }
    }

    public override void Draw(GameTime gameTime) {
        SpriteBatch spriteBatch = MainGame.Instance.GetSpriteBatch();
        SpriteFont font = GetFont();
        Vector2 position = GetEntriesPosition();
        // Squaring eases the slide: GetTransitionPosition() = 0.5 gives 0.25, which shifts entries 64 px left when
        // ScreenState() is 0 and 128 px right otherwise.
        float transitionOffset = GetTransitionPosition() * GetTransitionPosition();

        if (ScreenState() == 0) {
            position.X -= transitionOffset * 256;
        } else {
            position.X += transitionOffset * 512;
        }

        for (int index = 0; index < entries.Count; index++) {
            IMenuItem entry = entries[index];
            bool isSelected = IsActive() && index == SelectedIndex;

            entry.Draw(this, position, isSelected, gameTime);
            // Each entry advances the pen by its own height, so entries of mixed sizes stack
            // without overlapping.
            position.Y += entry.GetHeight(this);
        }

        Vector2 titlePosition = GetTitlePosition();
        Vector2 titleOrigin = font.MeasureString(GetMenuTitle()) / 2;
        Color titleColor = GetTitleColor();
        Vector2 titleScale = GetTitleScale();

        // Seconds is the 0 to 59 component, so this runs in seconds 0, 12, 24, 36 and 48. Vertical
        // scale goes 1 to 0 at 500 ms and back to 1; at 250 ms it is 0.5.
        if (gameTime.TotalGameTime.Seconds % 12 == 0) {
            titleScale.Y *= System.Math.Abs((gameTime.TotalGameTime.Milliseconds) - 500) / 500.0f;
        }

        // The title rises as the offset grows. At full offset with the default Y of 80 it ends at
        // 80 - 96 = -16, above the top edge.
        titlePosition.Y -= transitionOffset * 1.2f * GetTitlePosition().Y;

        // The shadow is drawn first, 4 px right and down, at a quarter alpha that fades as GetTransitionPosition()
        // rises, so the real title covers it.
        Color shadowColor = Color.Black * (0.25f * (1 - GetTransitionPosition()));
        spriteBatch.DrawString(font, GetMenuTitle(), titlePosition + Vector2.One * 4f, shadowColor, 0,
            titleOrigin, titleScale, SpriteEffects.None, 0);

        spriteBatch.DrawString(font, GetMenuTitle(), titlePosition, titleColor, 0,
            titleOrigin, titleScale, SpriteEffects.None, 0);
    }

    public virtual SpriteFont GetFont() {
        return GetDrawableMenu().GetFont();
    }

    public virtual Vector2 GetTitleScale() {
        return Vector2.One;
    }

    public virtual Vector2 GetTitlePosition() {
        return new Vector2(533, 80);
    }

    public virtual Color GetTitleColor() {
        return new Color(60, 60, 60, (int)GetTransitionAlpha());
    }

    public virtual Vector2 GetEntriesPosition() {
        return new Vector2(100, 150);
    }
}
