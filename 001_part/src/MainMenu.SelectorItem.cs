using Microsoft.Xna.Framework;

sealed partial class MainMenu
{
	private sealed partial class SelectorItem
	{
		// The label is the player count: one more than the index
		private static string FormatLabel(int index)
		{
			return (index + 1).ToString();
		}

		public override void Update(RenderContext screen, bool isSelected, GameTime gameTime)
		{
			if (SelectedIndex != cachedIndex)
			{
				cachedIndex = SelectedIndex;
				SetText(FormatLabel(cachedIndex));
			}

			base.Update(screen, isSelected, gameTime);
		}
	}
}
