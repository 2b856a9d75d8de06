/*
 * Shows a startup notice through ErrorState, with the first line as title and the other three
 * joined by newlines as the body. Any of four players pressing A on pad or keyboard becomes the
 * active player and closes it. The background area is widened by 8 px per side and by 50 px above
 * and below.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

sealed class WarningScreen : ErrorState
{
	public static readonly DateTime EventDate = new DateTime(2012, 4, 23);
	static readonly string _LINE1 = "HEY IT'S FINALLY HERE! LET'S GO!";
	static readonly string _LINE2 = "We are excited to present to you the slot";
	static readonly string _LINE3 = "No ESRB rating.";
	static readonly string _LINE4 = "Insert credit or start 4-player simultaneous games.";
	static bool ContinueBlock = false;

	TimeSpan m_tsWaiting;

	public WarningScreen()
		: base(_LINE1, _LINE2 + "\n" + _LINE3 + "\n" + _LINE4, null)
	{
	}

	public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
	{
		// Setting the static ContinueBlock makes every instance exit on its next update.
		if (ContinueBlock)
			ExitScreen();

		// While m_tsWaiting is positive, base updates are skipped; it starts at zero.
		if (m_tsWaiting > TimeSpan.Zero)
		{
			m_tsWaiting -= gameTime.ElapsedGameTime;
		}
		else
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}
	}

	public override void HandleInput(InputState input)
	{
		bool hadpressed = false;

		if (ScreenState() == GameState.Active)
		{
			for (int i = 0; i < 4; i++)
			{
				if (input.IsButtonPressed(Buttons.A, (PlayerIndex)i) || input.IsKeyPressed(Keys.A, (PlayerIndex)i))
				{
					MainGame.Instance.SoundEffects[SoundBankEntries.SoundBankPong1].Play(0.8f, 0, 0);
					MainGame.Instance.ActivePlayer = (PlayerIndex)i;
					hadpressed = true;

					Haptics.Pulse((PlayerIndex)i);
					break;
				}
			}
		}

		if (hadpressed)
		{
			ExitScreen();
		}
	}

	protected override Rectangle BackgroundArea()
	{
		return new Rectangle(
			base.BackgroundArea().X - 8,
			base.BackgroundArea().Y - 50,
			base.BackgroundArea().Width + 16,
			base.BackgroundArea().Height + 100);
	}
}
