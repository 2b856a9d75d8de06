/*
 * Builds the level menu from a fixed list of entries created once, statically, and hides the first
 * entry outside trial mode. It also defines a pop-up Notice that shows a message over a faded
 * backdrop and raises confirmed or cancelled events before closing. LevelMenu adds its entries in
 * the constructor and drops DefaultItem in Update once the game is no longer in trial, so the list
 * can shrink while the menu is open. Only the entry whose text matches one lookup string reacts to
 * selection. Notice's handlers must be added before input arrives, because each press fires the
 * handlers present at that moment and then exits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#region LevelMenu

sealed class LevelMenu : MenuScreen
{
	/// <summary>
	/// Shown only in trial mode; its description joins the number of labels and the number of
	/// questions, read once when the class is first used.
	/// </summary>
	public static MenuItem DefaultItem;
	public static MenuItem CloseItem;
	public static MenuItem[] Items;

	public LevelMenu()
		: base(StringLookup.Get(-245420749))
	{
		foreach (MenuItem item in Items)
		{
			// Every item but DefaultItem is added; DefaultItem joins only while MainGame.IsTrial()
			// is true.
			if (item != DefaultItem || MainGame.IsTrial())
			{
				GetEntries().Add(item);
			}
		}
	}

	static LevelMenu()
	{
		// Static initialization reads MainGame.Instance.Labels and QuestionScreen.Questions.Count,
		// so both must be ready before LevelMenu is first touched.
		DefaultItem = new MenuItem(
			StringLookup.Get(-245420323),
			String.Concat(StringLookup.Get(-245420350), MainGame.Instance.Labels.Length, StringLookup.Get(-245420453), QuestionScreen.Questions.Count, StringLookup.Get(-245420458)),
			EntryFont, 0.8f
		);

		CloseItem = new MenuItem(StringLookup.Get(-245420040), StringLookup.Get(-245420053), EntryFont, 0.8f);

		// Array order is menu order; DefaultItem is matched by reference in the constructor and in
		// Update.
		Items = new MenuItem[]
		{
			DefaultItem,
			new MenuItem(StringLookup.Get(-245421832), StringLookup.Get(-245421836), EntryFont, 0.8f),
			new MenuItem(StringLookup.Get(-245421625), StringLookup.Get(-245421592), EntryFont, 0.8f),
			new MenuItem(StringLookup.Get(-245421349), StringLookup.Get(-245421355), EntryFont, 0.8f),
			new MenuItem(StringLookup.Get(-245421568), StringLookup.Get(-245421508), EntryFont, 0.8f),
			new MenuItem(StringLookup.Get(-245417078), StringLookup.Get(-245421296), EntryFont, 0.8f),
			new MenuItem(StringLookup.Get(-245422808), StringLookup.Get(-245427099), EntryFont, 0.8f),
			new MenuItem(StringLookup.Get(-245426855), StringLookup.Get(-245426871), EntryFont, 0.8f),
			new MenuItem(StringLookup.Get(-245423790), StringLookup.Get(-245426515), EntryFont, 0.75f),
			new MenuItem(StringLookup.Get(-245426247), StringLookup.Get(-245426261), EntryFont, 0.8f),
			CloseItem,
			new MenuItem(StringLookup.Get(-245427993), StringLookup.Get(-245428078), EntryFont, 1.2f)
		};
	}

	/// <summary>
	/// Widens the base frame: it moves 30 left and 46 up and grows 100 wider, so the right edge
	/// ends 70 further right; the height is unchanged.
	/// </summary>
	public override Rectangle Bounds()
	{
		Rectangle bounds = base.Bounds();
		bounds.X -= 30;
		bounds.Y -= 46;
		bounds.Width += 100;
		return bounds;
	}

	public override Vector2 GetEntriesPosition()
	{
		return base.GetEntriesPosition() + new Vector2(-60f, -91.5f);
	}

	public override Vector2 GetTitlePosition()
	{
		return base.GetTitlePosition() + new Vector2(0f, -86f);
	}


	#region Handle Input

	/// <summary>
	/// Input is ignored while the menu is transitioning or hidden.
	/// </summary>
	public override void HandleInput(InputState input)
	{
		if (ScreenState() == GameState.Active)
		{
			base.HandleInput(input);
		}
	}

	public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
	{
		// Removes DefaultItem once trial mode ends; the Contains check makes this do nothing on
		// later frames.
		if (!MainGame.IsTrial() && GetEntries().Contains(DefaultItem))
		{
			GetEntries().Remove(DefaultItem);
		}
		base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
	}

	protected override void OnSelectEntry(int index)
	{
		// Entries are matched by text, so only the item built from key -245427993 reacts;
		// selecting any other entry does nothing here.
		if (GetEntries()[index].GetText() == StringLookup.Get(-245427993))
		{
			ExitScreen();
			base.OnSelectEntry(index);
		}
	}

	#endregion
}

#endregion

#region NoOp

sealed class NoOp
{
	public NoOp()
	{
	}

	public static void DoNothing()
	{
	}
}

#endregion

#region Notice

/// <summary>
/// Pop-up message that can be confirmed or cancelled.
/// </summary>
sealed class Notice : GameScreen
{
	string message;
	Texture2D gradientTexture;
	EventHandler<EventArgs> confirmed;
	EventHandler<EventArgs> cancelled;

	public Notice(string message)
		: this(message, true)
	{
	}

	public Notice(string message, bool includeUsageText)
	{
		// With includeUsageText the lookup string is appended directly, with no separator added
		// here.
		if (includeUsageText)
		{
			this.message = message + StringLookup.Get(-245428134);
		}
		else
		{
			this.message = message;
		}

		SetIsPopup(true);
		SetTransitionOnTime(TimeSpan.FromSeconds(0.2));
		SetTransitionOffTime(TimeSpan.FromSeconds(0.2));
	}

	public void AddConfirmed(EventHandler<EventArgs> handler)
	{
		confirmed += handler;
	}

	public void RemoveConfirmed(EventHandler<EventArgs> handler)
	{
		confirmed -= handler;
	}

	public void AddCancelled(EventHandler<EventArgs> handler)
	{
		cancelled += handler;
	}

	public void RemoveCancelled(EventHandler<EventArgs> handler)
	{
		cancelled -= handler;
	}

	public override void LoadContent()
	{
		ContentManager content = GetDrawableMenu().Game.Content;
		gradientTexture = content.Load<Texture2D>(StringLookup.Get(-245428157));
	}

	public override void HandleInput(InputState input)
	{
		if (input.IsSelectPressed())
		{
			if (confirmed != null)
			{
				confirmed(this, EventArgs.Empty);
			}
			ExitScreen();
		}
		else if (input.IsCancelPressed())
		{
			if (cancelled != null)
			{
				cancelled(this, EventArgs.Empty);
			}
			ExitScreen();
		}
	}

	public override void Draw(GameTime gameTime)
	{
		SpriteBatch spriteBatch = GetDrawableMenu().GetSpriteBatch();
		SpriteFont font = GetDrawableMenu().GetFont();

		GetDrawableMenu().DrawFadeOverlay(GetTransitionAlpha() * 2 / 3);
		Viewport viewport = GetDrawableMenu().GraphicsDevice.Viewport;
		var viewportSize = new Vector2(viewport.Width, viewport.Height);

		Vector2 textSize = font.MeasureString(message);
		// Centres the text: for example, a 200×40 text in a 1280×720 viewport sits at (540, 340),
		// and the padded background becomes (508, 324, 264, 72).
		Vector2 textPosition = (viewportSize - textSize) / 2f;

		var backgroundRectangle = new Rectangle(
			(int)textPosition.X - 32,
			(int)textPosition.Y - 16,
			(int)textSize.X + 64,
			(int)textSize.Y + 32
		);

		Color fadeColor = new Color(255, 255, 255, (int)GetTransitionAlpha());

		// Draw the background rectangle.
		spriteBatch.Begin();
		spriteBatch.Draw(gradientTexture, backgroundRectangle, fadeColor);
		spriteBatch.DrawString(font, message, textPosition, fadeColor);
		spriteBatch.End();
	}
}

#endregion
