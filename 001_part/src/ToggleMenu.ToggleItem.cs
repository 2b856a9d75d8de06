using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


sealed partial class ToggleMenu
{
	private sealed partial class ToggleItem
	{
		/// <summary>
		/// Breaks the text between words so that no line is wider than width at the given scale.
		/// </summary>
		static string WrapText(string text, SpriteFont font, float scale, float width)
		{
			StringBuilder wrapped = new StringBuilder();
			StringBuilder line = new StringBuilder();
			foreach (string word in text.Split(' '))
			{
				if (line.Length > 0 && font.MeasureString(line + " " + word).X * scale > width)
				{
					wrapped.Append(line).Append('\n');
					line.Length = 0;
				}
				if (line.Length > 0)
				{
					line.Append(' ');
				}
				line.Append(word);
			}
			return wrapped.Append(line).ToString();
		}

		public override void Draw(RenderContext context, Vector2 position, bool isSelected, GameTime gameTime)
		{
			// The checkbox sits left of the label and fades with the screen.
			MainGame.Instance.GetSpriteBatch().Draw(textures[Enabled ? 1 : 0], position + checkboxPosition, Color.White * (1f - context.GetTransitionPosition()));
			base.Draw(context, position, isSelected, gameTime);
		}
	}
}
