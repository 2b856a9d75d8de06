/*
 * A menu screen whose one added entry is a shared level selector. Left or right on any pad's
 * sticks or d-pad, or the arrow keys, moves its index and plays a sound. The first pad to press
 * select becomes the active player. Choosing the entry opens a LevelSelectScreen and exits this
 * menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed partial class MainMenu : MenuScreen
{
	/// <summary>
	/// Static, so the selector and its index outlive each MainMenu; LoadContent builds it only
	/// once.
	/// </summary>
	static SelectorItem levelSelector;

	public MainMenu() : base(StringLookup.Get(-245425219))
	{ }

	public override void HandleInput(InputState wrap)
	{
		if (levelSelector != null)
		{
			if (wrap.IsButtonPressed(Buttons.LeftThumbstickLeft) ||
				wrap.IsButtonPressed(Buttons.RightThumbstickLeft) ||
				wrap.IsButtonPressed(Buttons.DPadLeft) ||
				wrap.IsKeyPressed(Keys.Left))
			{
				levelSelector.SelectedIndex--;
				MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0, 0);
			}

			if (wrap.IsButtonPressed(Buttons.LeftThumbstickRight) ||
				wrap.IsButtonPressed(Buttons.RightThumbstickRight) ||
				wrap.IsButtonPressed(Buttons.DPadRight) ||
				wrap.IsKeyPressed(Keys.Right))
			{
				levelSelector.SelectedIndex++;
				MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0, 0);
			}

			// Wraps the index within 0 to 29: left from 0 gives -1 and becomes 29, and right from
			// 29 gives 30 and becomes 0.
			if (levelSelector.SelectedIndex < 0)
				levelSelector.SelectedIndex = 29;
			if (levelSelector.SelectedIndex >= 30)
				levelSelector.SelectedIndex = 0;
		}

		// Whoever presses something takes over control
		int newPlayer = -1;
		// Pads are checked from index 0 up, so the lowest index wins when several press at once.
		for (int i = 0; i < 4; i++)
		{
			if (wrap.IsSelectPressed((PlayerIndex)i))
			{
				newPlayer = i;
				break;
			}
		}
		if (newPlayer >= 0)
			MainGame.Instance.ActivePlayer = (PlayerIndex)newPlayer;

		base.HandleInput(wrap);
	}

	protected override bool ShouldPlayConfirmSound()
	{
		return false;
	}

	public override void LoadContent()
	{
		base.LoadContent();
		if (levelSelector == null)
			levelSelector = new SelectorItem(GetDrawableMenu().Game.Content.Load<SpriteFont>(StringLookup.Get(-245419530)), 0.9f);
		GetEntries().Add(levelSelector);
	}

	protected override void OnSelectEntry(int index)
	{
		SelectorItem item = (SelectorItem)GetEntries()[index];
		// The level is passed one-based: index 0 opens level 1.
		GetDrawableMenu().AddComponent(new LevelSelectScreen(item.SelectedIndex + 1));
		ExitScreen();
		base.OnSelectEntry(index);
	}

	private sealed partial class SelectorItem : MenuItem
	{
		private int cachedIndex;
		public int SelectedIndex = 1;

		public SelectorItem(SpriteFont font, float scale) : base(FormatLabel(0), LabelText, font, scale)
		{
		}

		private static readonly Vector2 LabelPosition = new Vector2(20, 72);
		private static readonly string LabelText = StringLookup.Get(-245425198);
	}
}
