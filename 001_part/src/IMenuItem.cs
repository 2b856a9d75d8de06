/*
 * Menu entry with text, a selected event and a highlight fade. Update moves the fade toward 1
 * while the entry is selected and toward 0 otherwise, and Draw uses that fade to scale a pulsing
 * effect. RenderContext calls Update, Draw and GetHeight for each entry every frame and Activate
 * when the entry is chosen.
 */
using Microsoft.Xna.Framework;

class IMenuItem {
    string text;
    /// <summary>
    /// Highlight strength, kept between 0 and 1 by Update.
    /// </summary>
    private float selectionFade;
    System.EventHandler<System.EventArgs> selected;

    public IMenuItem(string text) {
        this.text = text;
    }

    public string GetText() {
        return text;
    }

    public void SetText(string value) {
        text = value;
    }

    public void AddSelectedHandler(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> previous;
        System.EventHandler<System.EventArgs> current = selected;

        // Lock-free add: if another thread changed the delegate between the read and the write,
        // CompareExchange returns a different value and the combine is retried.
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref selected, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void RemoveSelectedHandler(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> previous;
        System.EventHandler<System.EventArgs> current = selected;

        do {
            previous = current;
            System.EventHandler<System.EventArgs> remaining = (System.EventHandler<System.EventArgs>)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref selected, remaining, previous);
        } while ((object)current != (object)previous);
    }

    protected internal virtual void Activate() {
        if (selected != null) {
            // Handlers run at once on the calling thread, and nothing happens when none is
            // attached.
            selected(this, System.EventArgs.Empty);
        }
    }

    public virtual void Update(RenderContext screen, bool isSelected, GameTime gameTime) {
        // Four units per second, so the highlight fades fully in or out in 0.25 s, about 15 frames
        // at 60 fps.
        float fadeStep = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

        if (isSelected) {
            selectionFade = System.Math.Min(selectionFade + fadeStep, 1);
        } else {
            selectionFade = System.Math.Max(selectionFade - fadeStep, 0);
        }
    }

    public virtual void Draw(RenderContext screen, Vector2 position, bool isSelected, GameTime gameTime) {
        Color color = isSelected ? Color.Yellow : Color.White;
        double time = gameTime.TotalGameTime.TotalSeconds;
        float pulsate = (float)System.Math.Sin(time * 6) + 1;
        // pulsate runs from 0 to 2, so a fully faded-in entry scales between 1 and 1.1, and an
        // unselected one stays at 1.
        float scale = 1 + pulsate * 0.05f * selectionFade;

        // Alpha comes from the screen's GetTransitionAlpha(), so entries fade together with their screen.
        color = new Color(color.R, color.G, color.B, (int)screen.GetTransitionAlpha());

        ComponentHost host = screen.GetDrawableMenu();
        Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = host.GetSpriteBatch();
        Microsoft.Xna.Framework.Graphics.SpriteFont font = host.GetFont();

        // Vertical origin at half the line spacing makes position.Y the middle of the line.
        Vector2 origin = new Vector2(0, font.LineSpacing / 2);

        spriteBatch.DrawString(font, text, position, color, 0, origin, scale,
            Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
    }

    public virtual int GetHeight(RenderContext screen) {
        // RenderContext stacks entries by this value, so an entry's height is one line of the
        // host's font.
        return screen.GetDrawableMenu().GetFont().LineSpacing;
    }
}
