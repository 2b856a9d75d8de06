/*
 * Sizes an ErrorState panel from its caption alone: the caption's measured size plus 60 px each
 * way and 100 more in height, placed at (30, 30).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class MessagePanel : ErrorState
{
	public MessagePanel(string caption) : base(caption, string.Empty, null)
	{
		if (TitleFont == null)
			LoadContent();


		Size = TitleFont.MeasureString(caption) + (Vector2.One * 60);
		Size.Y += 100;

		m_rArea = new Rectangle(30, 30, (int)Size.X, (int)Size.Y);
	}


	readonly Rectangle m_rArea;

	readonly Vector2 Size;

	protected override Vector2 BackgroundSize()
	{
		return Size;
	}

	protected override Rectangle GetBounds()
	{
		return m_rArea;
	}
}
