using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed partial class MainMenu : MenuScreen
{
	static SelectorItem levelSelector;

	public MainMenu() : base(StringLookup.Get(-245425219))
	{ }

	public override void HandleInput(InputState wrap)
	{
		if (levelSelector != null)
		{
			if (wrap.ButtonPressed(Buttons.LeftThumbstickLeft) ||
				wrap.ButtonPressed(Buttons.RightThumbstickLeft) ||
				wrap.ButtonPressed(Buttons.DPadLeft) ||
				wrap.KeyPressed(Keys.Left))
			{
				levelSelector.SelectedIndex--;
				MainGame.Instance.SoundEffects["bubbly"].Play(0.5f, 0, 0);
			}

			if (wrap.ButtonPressed(Buttons.LeftThumbstickRight) ||
				wrap.ButtonPressed(Buttons.RightThumbstickRight) ||
				wrap.ButtonPressed(Buttons.DPadRight) ||
				wrap.KeyPressed(Keys.Right))
			{
				levelSelector.SelectedIndex++;
				MainGame.Instance.SoundEffects["bubbly"].Play(0.5f, 0, 0);
			}

			if (levelSelector.SelectedIndex < 0)
				levelSelector.SelectedIndex = 29;
			if (levelSelector.SelectedIndex >= 30)
				levelSelector.SelectedIndex = 0;
		}

		// Whoever presses something takes over control
		int newPlayer = -1;
		for (int i = 0; i < 4; i++)
		{
			if (wrap.AnyButtonPressed((PlayerIndex)i))
			{
				newPlayer = i;
				break;
			}
		}
		if (newPlayer >= 0)
			MainGame.Instance.ActivePlayer = (PlayerIndex)newPlayer;

		base.HandleInput(wrap);
	}

	protected override bool CanCancel
	{
		get { return false; }
	}

	public override void LoadContent()
	{
		base.LoadContent();
		if (levelSelector == null)
			levelSelector = new SelectorItem(GetDrawableMenu().Game.Content.Load<SpriteFont>(StringLookup.Get(-245419530)), 0.9f);
		GetMenuItems().Add(levelSelector);
	}

	protected override void OnItemSelected(int index)
	{
		SelectorItem item = (SelectorItem)GetMenuItems()[index];
		GetDrawableMenu().AddComponent(new LevelSelectScreen(item.SelectedIndex + 1));
		ExitScreen();
		base.OnItemSelected(index);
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
