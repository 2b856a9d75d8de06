/*
 * Draws word-wrapped text inside a rectangle with a SpriteBatch. Characters are appended to a line
 * and measured. On overflow or a newline, the line is cut back to the last space and drawn with
 * the requested alignment, then scanning restarts after that space. TextOptions carries alignment,
 * color, extra line spacing and whether to stop at the rectangle's bottom.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public static class TextExtensions
{
    #region Draw string wrapping

    public static void DrawWrappedText(this SpriteBatch s, SpriteFont font, string text, Rectangle rectangle)
    {
        DrawWrappedText(s, font, text, rectangle, TextOptions.Default);
    }

    public static void DrawWrappedText(this SpriteBatch sprites, SpriteFont font, string text, Rectangle rectangle, TextOptions paramaters)
    {
        Vector2 position = new Vector2(rectangle.X, rectangle.Y);
        Vector2 destsize = new Vector2(rectangle.Width, rectangle.Height);
        Vector2 textsize = Vector2.Zero;

        StringBuilder line = new StringBuilder();

        int lastwhitespace = -1;

        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == ' ' || text[i] == '\n')
                lastwhitespace = i;

            line.Append(text[i]);
            textsize = font.MeasureString(line);
            if ((textsize.X > destsize.X) || text[i] == '\n')
            {
                // With no space in the line, the break goes before the current character, which is
                // read again; a single too-wide character is drawn as it is. Example: "hello wo"
                // overflowing at the second o is cut to "hello", the space is dropped, and
                // scanning resumes at "w".
                if (lastwhitespace == -1)
                    lastwhitespace = line.Length > 1 ? i - 1 : i;
                line.Remove(line.Length - (i - lastwhitespace), i - lastwhitespace);
                if (line[line.Length - 1] == ' ' || line[line.Length - 1] == '\n')
                    line.Remove(line.Length - 1, 1);
                textsize = font.MeasureString(line);
                // The loop's increment then moves past the space.
                i = lastwhitespace;
                lastwhitespace = -1;

                Vector2 actualvec = position;
                if (paramaters.Justify == TextAlign.Right)
                    actualvec.X = rectangle.Right - textsize.X;
                else if (paramaters.Justify == TextAlign.Center)
                    actualvec.X += (rectangle.Right - rectangle.X) / 2 - (textsize.X / 2.0f);

                sprites.DrawString(font, line, actualvec, paramaters.Color);
                line.Remove(0, line.Length);
                position.Y += textsize.Y + paramaters.VerticalDistance;
                // With Ellipsis set, drawing stops when the next line would pass the bottom, and
                // no marker text is added. Without it, lines may run below the rectangle.
                if (paramaters.Ellipsis && position.Y + textsize.Y > destsize.Y + rectangle.Y)
                    break;
            }
        }
        // Draws whatever remains after the last break.
        if (!paramaters.Ellipsis || position.Y + textsize.Y <= destsize.Y + rectangle.Y)
        {
            Vector2 actualvec = position;
            if (paramaters.Justify == TextAlign.Right)
                actualvec.X = rectangle.Right - textsize.X;
            else if (paramaters.Justify == TextAlign.Center)
                actualvec.X += (rectangle.Right - rectangle.X) / 2 - (textsize.X / 2.0f);
            sprites.DrawString(font, line, actualvec, paramaters.Color);
        }
    }

    #endregion

    #region TextOptions
    public sealed class TextOptions
    {
        public TextOptions(bool ellipsis, TextAlign justify, Color color, int distance)
        {
            Ellipsis = ellipsis;
            Justify = justify;
            Color = color;
            VerticalDistance = distance;
        }

        public TextOptions()
        {
            Ellipsis = false;
            Justify = TextAlign.Left;
            Color = Color.Black;
            VerticalDistance = 0;
        }

        public bool Ellipsis { get; private set; }
        public TextAlign Justify { get; private set; }
        public Color Color { get; private set; }
        public int VerticalDistance { get; private set; }
        /// <summary>
        /// Shared instance: calling SetColor on it changes the color for every caller that uses
        /// Default.
        /// </summary>
        public static readonly TextOptions Default = new TextOptions();

        public void SetColor(Color color)
        {
            Color = color;
        }
    };
    #endregion
}
