/*
 * Draws word-wrapped text into a rectangle through SpriteBatch extension methods. Characters go
 * into a line buffer one at a time, and the buffer is measured at the options' scale after each
 * one. When the line grows wider than the bounds, or a newline arrives, the text after the last
 * space is taken back and the line is drawn with the chosen alignment. The scan then restarts just
 * after that space.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;

namespace UnalliedAdComponent {
    public static class TextBox {
        /// <summary>
        /// Uses the shared DefaultOptions: left aligned, black, scale 1, no extra spacing, and
        /// lines past the bottom still drawn.
        /// </summary>
        public static void DrawTextBox(this SpriteBatch spb, SpriteFont font, string text, Rectangle bounds) {
            DrawTextBox(spb, font, text, bounds, TextBoxOptions.DefaultOptions);
        }
        public static void DrawTextBox(this SpriteBatch spb, SpriteFont font, string text, Rectangle bounds, TextBoxOptions options) {
            Vector2 pos = new Vector2(bounds.X, bounds.Y);
            Vector2 region = new Vector2(bounds.Width, bounds.Height);
            Vector2 lsize = Vector2.Zero;
            StringBuilder sb = new StringBuilder();
            // Index in text of the latest space or newline on the current line, or -1 when the
            // line has none yet.
            int lastspace = -1;
            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                if (c == ' ' || c == '\n')
                    lastspace = i;
                sb.Append(c);
                lsize = font.MeasureString(sb) * options.Scale;
                if (lsize.X > region.X || c == '\n') {
                    // With no space to break at, the line breaks before the current character,
                    // which is retried on the next line. A lone character that is already too wide
                    // is drawn on its own line, so the loop still advances.
                    if (lastspace == -1) lastspace = sb.Length > 1 ? i - 1 : i;
                    // Takes back the characters after the break point. Example: "ab cd"
                    // overflowing at i = 4 has lastspace 2, so two characters go, leaving "ab ",
                    // whose trailing space the next line strips.
                    sb.Remove(sb.Length - (i - lastspace), i - lastspace);
                    if (sb[sb.Length-1] == ' ' || sb[sb.Length - 1] == '\n') sb.Remove(sb.Length - 1, 1);
                    lsize = font.MeasureString(sb) * options.Scale;
                    // The loop increment resumes at the character after the break.
                    i = lastspace;
                    lastspace = -1;
                    Vector2 pos2 = pos;
                    if (options.Alignment == TextAlignments.Right) pos2.X = bounds.Right - lsize.X;
                    else if (options.Alignment == TextAlignments.Center) pos2.X += (bounds.Right - bounds.X) / 2 - lsize.X / 2;
                    spb.DrawString(font, sb, pos2, options.Color, 0, Vector2.Zero, options.Scale, SpriteEffects.None, 0);
                    sb.Remove(0, sb.Length);
                    pos.Y += lsize.Y + options.AddedLineSpacing;
                    // With CutOffOverflow, stops once a further line of the same height would end
                    // below bounds.Bottom.
                    if (options.CutOffOverflow && pos.Y + lsize.Y > region.Y + bounds.Y) break;
                }
            }
            if (!options.CutOffOverflow || pos.Y + lsize.Y <= region.Y + bounds.Y) {
                Vector2 pos2 = pos;
                if (options.Alignment == TextAlignments.Right) pos2.X = bounds.Right - lsize.X;
                else if (options.Alignment == TextAlignments.Center) pos2.X += (bounds.Right - bounds.X) / 2 - lsize.X / 2;
                spb.DrawString(font, sb, pos2, options.Color, 0, Vector2.Zero, options.Scale, SpriteEffects.None, 0);
            }
        }
        // They are Options, and they are boxes of text! So they be TextBoxOptions B(
        public class TextBoxOptions {
            /// <summary>
            /// A single mutable instance shared by every call of the overload without options, so
            /// changing its properties changes all of them.
            /// </summary>
            public static readonly TextBoxOptions DefaultOptions = new TextBoxOptions();
            public TextBoxOptions(bool cutOffOverflow, TextAlignments alignment, Color color, int addedLineSpacing) {
                CutOffOverflow = cutOffOverflow;
                Alignment = alignment;
                Color = color;
                AddedLineSpacing = addedLineSpacing;
                Scale = 1;
            }
            public TextBoxOptions() {
                CutOffOverflow = false;
                Alignment = TextAlignments.Left;
                Color = Color.Black;
                AddedLineSpacing = 0;
                Scale = 1;
            }
            bool _cutOffOverflow;
            TextAlignments _alignment;
            Color _color;
            int _lineSpacing;
            float _scale;
            public bool CutOffOverflow { get { return _cutOffOverflow; } set { _cutOffOverflow = value; } }
            public TextAlignments Alignment { get { return _alignment; } set { _alignment = value; } }
            public Color Color { get { return _color; } set { _color = value; } }
            public int AddedLineSpacing { get { return _lineSpacing; } set { _lineSpacing = value; } }
            public float Scale { get { return _scale; } set { _scale = value; } }
        }
    }
}
