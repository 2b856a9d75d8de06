/*
 * Draws one menu entry as a string in a stored font and scale, using a dark grey whose alpha
 * follows the render context's transition alpha. A selected entry is drawn 5% larger, with a
 * second copy in the alert color laid over it. Its height for layout comes from measuring the same
 * string.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#region MenuItem

class MenuItem : IMenuItem
{
	string text;
	SpriteFont font;
	float scale;

	public MenuItem(string label, string text, SpriteFont font, float scale)
		: base(label)
	{
		SetText(text);
		SetFont(font);
		SetScale(scale);
	}

	public string Text() { return text; }

	void SetText(string value) { text = value; }

	public SpriteFont Font() { return font; }

	void SetFont(SpriteFont value) { font = value; }

	public float Scale() { return scale; }

	void SetScale(float value) { scale = value; }

	/// <summary>
	/// Measured at the base scale, so the 1.05 enlargement on selection never changes spacing; e.g.
	/// a string 40 px tall at scale 0.9 gives 36.
	/// </summary>
	public override int GetHeight(RenderContext context) { return (int)(Font().MeasureString(GetText()) * Scale()).Y; }

	public override void Draw(RenderContext context, Vector2 position, bool isSelected, GameTime gameTime)
	{
		Color textColor = new Color(50, 50, 50, (int)context.GetTransitionAlpha());
		MainGame.Instance.GetSpriteBatch().DrawString(Font(), GetText(), position, textColor, 0f,
			Vector2.Zero, Scale() * (isSelected ? 1.05f : 1f), SpriteEffects.None, 0f
		);
		// The overlay sits 2 px down and right, and its opacity is 1 minus the transition
		// position, so it fades out as the screen transitions.
		if (isSelected)
		{
			// Fancy effect if selected.
			MainGame.Instance.GetSpriteBatch().DrawString(Font(), GetText(), position + Vector2.One * 2f, MainGame.Instance.AlertColor * (1f - context.GetTransitionPosition()), 0f,
				Vector2.Zero, Scale() * 1.05f, SpriteEffects.None, 0f
			);
		}
	}
}

#endregion
