/*
 * Shows one toggle entry per question key, in columns of 12 spaced 390 px apart, and lets the
 * player flip each one. Left and right jump a whole column. Up and down go through base
 * navigation, and a column change made that way is detected afterwards. When the visible window
 * must shift, scrollOffset is set to ±390 and Draw eases it back to zero over scrollTime.
 * Cancelling stays on screen if nothing is enabled. Otherwise it writes changed states to
 * MainMenu2.PageStates, flags the owner to save and has it rebuild its items.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


sealed partial class ToggleMenu : MenuScreen
{
	MainMenu2 owner;
	/// <summary>
	/// Pending horizontal slide in pixels. HandleInput sets it, Draw decays it, and column jumps
	/// are accepted only while it is zero.
	/// </summary>
	int scrollOffset;
	readonly TimeSpan scrollTime = TimeSpan.FromSeconds(0.3);

	/// <summary>
	/// Static, so every instance shares the textures, loaded by the first constructor that finds
	/// slot 0 empty.
	/// </summary>
	static Texture2D[] textures = new Texture2D[2];

	public ToggleMenu(MainMenu2 owner)
		: base(StringLookup.Get(-245418131))
	{
		this.owner = owner;
		if (textures[0] == null)
		{
			textures[0] = MainGame.Instance.Content.Load<Texture2D>(StringLookup.Get(-245417987));
			textures[1] = MainGame.Instance.Content.Load<Texture2D>(StringLookup.Get(-245418012));
		}
		// Entry positions follow key enumeration order, so a list index is not the same as an
		// entry's Index key.
		foreach (int index in QuestionScreen.Questions.Keys)
		{
			GetEntries().Add(new ToggleItem(index));
		}
	}

	protected override bool ShouldPlayConfirmSound()
	{
		return false;
	}

	public override Vector2 GetTitlePosition()
	{
		return base.GetTitlePosition() + new Vector2(0f, -133f);
	}

	public override Vector2 GetEntriesPosition()
	{
		return base.GetEntriesPosition() + new Vector2(-146f, -95f);
	}

	/// <summary>
	/// Searches by question key, not list position, and throws when no entry has that key.
	/// </summary>
	public bool GetEnabled(int index)
	{
		foreach (ToggleItem item in GetEntries())
		{
			if (item.Index == index)
			{
				return item.Enabled;
			}
		}
		throw new ArgumentException(StringLookup.Get(-245418228));
	}

	public void SetEnabled(int index, bool enabled)
	{
		foreach (ToggleItem item in GetEntries())
		{
			if (item.Index == index)
			{
				item.Enabled = enabled;
				return;
			}
		}
		throw new ArgumentException(StringLookup.Get(-245418228));
	}

	protected override void OnSelectEntry(int index)
	{
		ToggleItem item = GetEntries()[index] as ToggleItem;
		item.Enabled = !item.Enabled;
		MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0f, 0f);
		base.OnSelectEntry(index);
	}

	public override void HandleInput(InputState input)
	{
		if (input.IsButtonPressed(Buttons.X) || input.IsKeyPressed(Keys.X))
		{
			GetDrawableMenu().AddComponent(new ReturnScreen(this));
			return;
		}

		int direction = 0;
		if (scrollOffset == 0)
		{
			if (input.IsButtonPressed(Buttons.LeftThumbstickLeft) || input.IsKeyPressed(Keys.Left) || input.IsButtonPressed(Buttons.DPadLeft))
			{
				direction--;
			}
			if (input.IsButtonPressed(Buttons.LeftThumbstickRight) || input.IsKeyPressed(Keys.Right) || input.IsButtonPressed(Buttons.DPadRight))
			{
				direction++;
			}
			// Pressing left and right together cancels out to 0, and nothing moves.
			if (direction > 0)
			{
				// Adding 12 keeps the row and moves one column, e.g. index 5 becomes 17.
				SelectedIndex += 12;
			}
			if (direction < 0)
			{
				SelectedIndex -= 12;
			}
			// An out-of-range jump is undone. With 20 entries, 15 + 12 = 27 reverts to 15 and
			// direction is reset, so no sound plays.
			if (SelectedIndex >= GetEntries().Count || SelectedIndex < 0)
			{
				direction = 0;
				SelectedIndex += SelectedIndex < 0 ? 12 : -12;
			}
		}

		if (direction != 0 && CanPlayNavigationSound())
		{
			MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0f, 0f);
		}

		int page = SelectedIndex / 12;
		if (direction == 0)
		{
			base.HandleInput(input);
			// The base may carry the selection across a column edge, e.g. from 11 down to 12,
			// which gives direction 1.
			direction = SelectedIndex / 12 - page;
		}

		if (direction != 0)
		{
			page = SelectedIndex / 12;
			int pageCount = GetEntries().Count / 12;
			// With 48 entries (4 columns), moving right into column 2 passes 2 > 1 and 3 < 4, so
			// the slide starts.
			if (page > 1 && page + 1 < pageCount || (page == 1 && direction < 0 || page + 1 == pageCount && direction > 0))
			{
				// A positive offset first draws the items 390 px to the right, then Draw pulls
				// them left to their new place.
				scrollOffset = direction * 390;
			}
		}
	}

	public override void LoadContent()
	{
	}

	protected override void OnCancel()
	{
		bool anyEnabled = false;
		foreach (ToggleItem item in GetEntries())
		{
			if (item.Enabled)
			{
				anyEnabled = true;
			}
		}

		if (!anyEnabled)
		{
			GetDrawableMenu().AddComponent(new MessagePanel(StringLookup.Get(-245418200)));
			return;
		}

		// Only changed entries are written, and ForceSave is OR'd so a save already pending is not
		// cleared.
		bool changed = false;
		foreach (ToggleItem item in GetEntries())
		{
			if (item.Enabled != item.InitialValue)
			{
				changed = true;
				MainMenu2.PageStates[item.Index] = item.Enabled;
			}
		}
		owner.ForceSave |= changed;
		owner.BuildMenuItems();
		base.OnCancel();
	}

	public override void Draw(GameTime gameTime)
	{
		// Squaring eases the transition so movement starts slowly.
		float transitionOffset = GetTransitionPosition() * GetTransitionPosition();
		SpriteBatch spriteBatch = MainGame.Instance.GetSpriteBatch();

		Color panelColor = Color.White * (1f - GetTransitionPosition());
		Vector2 panelOrigin = new Vector2(QuestionScreen.PanelTexture.Width, QuestionScreen.PanelTexture.Height) / 2f;
		spriteBatch.Draw(QuestionScreen.PanelTexture, Origin, null, panelColor, 0f, panelOrigin, 1.165f, SpriteEffects.None, 0f);

		Vector2 titlePosition = GetTitlePosition();
		Vector2 titleOrigin = TitleFont.MeasureString(GetMenuTitle()) / 2f;
		Color titleColor = GetTitleColor();
		Vector2 titleScale = Vector2.One;
		// During every fifth second the title squashes vertically: |ms − 500| / 500 goes 1 → 0 →
		// 1, e.g. 0.5 at 250 ms.
		if (gameTime.TotalGameTime.Seconds % 5 == 0)
		{
			titleScale.Y *= Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500f;
		}
		titlePosition.Y -= transitionOffset * 1.2f * GetTitlePosition().Y;

		Color shadowColor = Color.Black * (1f - GetTransitionPosition());
		spriteBatch.DrawString(TitleFont, GetMenuTitle(), titlePosition + Vector2.One * 4f, shadowColor * 0.25f, 0f, titleOrigin, titleScale, SpriteEffects.None, 0f);
		spriteBatch.DrawString(TitleFont, GetMenuTitle(), titlePosition, titleColor, 0f, titleOrigin, titleScale, SpriteEffects.None, 0f);
		spriteBatch.DrawString(MenuScreen.EntryFont, StringLookup.Get(-245419837), titlePosition + new Vector2(-440f + (1f - titleScale.Y) * 30f, 40f), shadowColor);

		Vector2 itemPosition = GetEntriesPosition();
		int count = GetEntries().Count;
		// Rounds up, so 25 entries make 3 columns.
		int pageCount = count / 12 + (count % 12 == 0 ? 0 : 1);
		int page = SelectedIndex / 12;
		// Columns 0 and 1 leave the window in place. Later columns shift it by page − 1 columns,
		// capped at pageCount − 3; e.g. 5 columns on page 4 gives 780 px.
		itemPosition.X -= 390f * (page <= 1 ? 0f : MathHelper.Min(page - 1, pageCount - 3));

		if (scrollOffset != 0)
		{
			// Pixels per frame for a 390 px slide in 0.3 s, about 21 at 60 fps. The clamps below
			// stop it overshooting zero.
			int step = (int)(390d * gameTime.ElapsedGameTime.TotalSeconds / scrollTime.TotalSeconds);
			if (scrollOffset > 0)
			{
				scrollOffset -= step;
				if (scrollOffset < 0)
				{
					scrollOffset = 0;
				}
			}
			else
			{
				scrollOffset += step;
				if (scrollOffset > 0)
				{
					scrollOffset = 0;
				}
			}
			itemPosition.X += scrollOffset;
		}

		if (ScreenState() == GameState.TransitionOn)
		{
			itemPosition.X -= transitionOffset * 256f;
		}
		else
		{
			itemPosition.X += transitionOffset * 512f;
		}

		for (int i = 0; i < GetEntries().Count; i++)
		{
			// Every 12th entry starts a new column at the top.
			if (i > 0 && i % 12 == 0)
			{
				itemPosition = new Vector2(itemPosition.X + 390f, GetEntriesPosition().Y);
			}

			bool isSelected = IsActive() && i == SelectedIndex;
			// Columns left of the entries origin are hidden except while transitioning on, and
			// those at x ≥ 880 are skipped. Y still advances either way.
			if (ScreenState() == GameState.TransitionOn || itemPosition.X >= GetEntriesPosition().X)
			{
				if (itemPosition.X < 880f)
				{
					GetEntries()[i].Draw(this, itemPosition, isSelected, gameTime);
				}
			}
			itemPosition.Y += GetEntries()[i].GetHeight(this);
		}
	}


	#region ToggleItem

	private sealed partial class ToggleItem : MenuItem
	{
		static readonly Vector2 checkboxPosition = new Vector2(-29, 10);


		public bool Enabled;
		public readonly int Index;
		public readonly bool InitialValue;


		/// <summary>
		/// The label is the question's first string, wrapped to 350 px, and the text is empty.
		/// InitialValue snapshots the stored state so OnCancel can find changes.
		/// </summary>
		public ToggleItem(int index)
			: base(WrapText(QuestionScreen.Questions[index][0], MenuScreen.EntryFont, 0.91f, 350), string.Empty, MenuScreen.EntryFont, 0.9f)
		{
			Index = index;
			InitialValue = Enabled = MainMenu2.PageStates[Index];
		}
	}


	#endregion
}
