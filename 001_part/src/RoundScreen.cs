/*
 * Runs a multi-round match as a state machine over RoundStep. Each step adds one child screen to
 * the host as ActiveChild, and most steps wait until that child begins transitioning off before
 * creating the next. Every slot in roundScores takes a turn in each round, with currentIndex as
 * the slot and RoundIndex as the round. Once RoundIndex reaches TotalRounds, the bonus steps give
 * each slot one more turn. The Results step then ranks the scores in an OptionsPanel and exits
 * when that panel closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

partial class RoundScreen : GameScreen
{
	/// <summary>
	/// IsExtraRounds reads these two flags to choose between the CountdownScreen and GameplayScreen
	/// paths.
	/// </summary>
	readonly bool IsTeam1;
	readonly bool IsTeam2;
	protected GameScreen ActiveChild;
	protected readonly int TotalRounds;
	protected int RoundIndex;
	protected bool WasPadMenuHeld;
	protected bool WasEscapeHeld;

	static readonly Dictionary<PlayerIndex, string> titlesForUnpluggedPlayers = new Dictionary<PlayerIndex, string>(4);
	protected static readonly Vector2 RowOrigin = new Vector2(80, 75);
	protected static readonly Vector2 NumberOffset = new Vector2(109, 7);
	protected static readonly Vector2 LabelOffset = new Vector2(12, -3);
	protected static readonly Vector2 MarkerOffset = new Vector2(12 + 144 + 10, 0);
	protected static readonly Vector2 PanelPosition = new Vector2(MainGame.Instance.GetWidth() - 240, 20);
	protected static readonly Vector2 ScoreOffset = new Vector2(110, 18);
	protected static readonly Vector2 TotalOffset = new Vector2(108, 104);

	// For drawing numbers in this class
	protected static Texture2D[] DigitTextures = null;
	protected static Texture2D RowBackground = null;
	protected static Texture2D SelectionMarker = null;
	protected static Texture2D PanelTexture = null;
	protected static SpriteFont LabelFont = null;
	protected static SpriteFont ScoreFont = null;
	protected static SpriteFont TotalFont = null;

	protected static readonly string RoundTitleFormat = StringLookup.Get(-245417220);
	protected static readonly string RoundSubtitleFormat = StringLookup.Get(-245417319);
	protected static readonly string SummaryTitle = StringLookup.Get(-245417078);
	protected static readonly string RankTitle = StringLookup.Get(-245417026);
	protected static readonly string FailTitle = StringLookup.Get(-245422911);
	protected static readonly string FinalTitle = StringLookup.Get(-245423070);
	protected static readonly string FinalSubtitle = StringLookup.Get(-245422648);

	int[] roundScores;
	int currentIndex;
	RoundStep currentStep;
	/// <summary>
	/// Static and overwritten by every constructor with that instance's SlotCount, so it holds the
	/// value from the most recently built RoundScreen.
	/// </summary>
	static int defaultDelay = 15;

	public Dictionary<int, string[]> RoundData = new Dictionary<int, string[]>();

	private bool oldControllerState = true;
	/// <summary>
	/// 15 by default; the constructor adds 2 per roundNumber from 0 to 3, so roundNumber 2 gives
	/// 19, and any other value leaves 15.
	/// </summary>
	public readonly int SlotCount = 15;

	public RoundScreen(int numTeams, int totalRounds, int roundNumber, bool IsTeam1, bool IsTeam2)
	{
		if (roundNumber >= 0 && roundNumber < 4)
			SlotCount += roundNumber * 2;
		SetDefaultDelay(SlotCount);
		TimeSpan duration;
		base.SetTransitionOffTime(duration = TimeSpan.FromMilliseconds(150));
		base.SetTransitionOnTime(duration);
		SetRoundScores(new int[numTeams]);
		TotalRounds = totalRounds;
		SetStep(RoundStep.Intro);
		MainGame.Instance.SetState(GameState2.MainMenu);
		// A copy, so later removals from the visible question pool do not change RoundData.
		RoundData = new Dictionary<int, string[]>(QuestionScreen.GetVisibleQuestions());

		this.IsTeam1 = IsTeam1;
		this.IsTeam2 = IsTeam2;
		// Both team flags being false is rejected only when numTeams is above 0.
		if (IsTeam1 == IsTeam2 && IsTeam1 == false && numTeams > 0)
			throw new Exception("You cannot have nonteams when you are choosing teams!");
	}

	bool IsExtraRounds()
	{
		if (!IsTeam1)
			return false;
		// With both flags set and TotalRounds 4, RoundIndex 0 and 2 give false, while 1, 3 and any
		// bonus round give true. With only IsTeam1 set the result is always true, and with IsTeam1
		// clear it is always false.
		return !IsTeam2 || RoundIndex % 2 == 1 || !(RoundIndex < TotalRounds);
	}

	public int[] RoundScores()
	{
		return roundScores;
	}

	protected void SetRoundScores(int[] scores)
	{
		roundScores = scores;
	}

	public int CurrentIndex()
	{
		return currentIndex;
	}

	protected void SetCurrentIndex(int index)
	{
		currentIndex = index;
	}

	public int CurrentRoundNumber()
	{
		// Numbered from currentIndex, the slot whose turn it is, not from RoundIndex.
		return CurrentIndex() + 1;
	}

	public int ProgressSlot()
	{
		// The fraction of main rounds reached, scaled to SlotCount and truncated, with bonus
		// rounds counted as the last round. With TotalRounds 4 and SlotCount 15, RoundIndex 0
		// gives 3 (from 3.75), and RoundIndex 3 or more gives 15.
		return (int)((MathHelper.Min(RoundIndex, TotalRounds - 1) + 1f) / TotalRounds * SlotCount);
	}

	protected RoundStep CurrentStep()
	{
		return currentStep;
	}

	protected void SetStep(RoundStep step)
	{
		currentStep = step;
	}

	public GameScreen GetActiveChild()
	{
		return ActiveChild;
	}

	public override void LoadContent()
	{
		// Shared assets are loaded by the first instance and kept for later ones.
		if (DigitTextures == null)
		{
			DigitTextures = new Texture2D[10];
			for (int i = 0; i < 10; i++)
				DigitTextures[i] = MainGame.Instance.Content.Load<Texture2D>("Num" + i);
		}
		if (RowBackground == null)
		{
			RowBackground = MainGame.Instance.Content.Load<Texture2D>("Clazzy" + "Match BG");
		}
		if (LabelFont == null)
		{
			// LabelFont and TotalFont share one font, so the null check on LabelFont covers both.
			TotalFont = LabelFont = MainGame.Instance.Content.Load<SpriteFont>("GFMildFont");
		}
		if (SelectionMarker == null)
		{
			SelectionMarker = MainGame.Instance.Content.Load<Texture2D>("Arrow");
		}
		if (PanelTexture == null)
		{
			PanelTexture = MainGame.Instance.Content.Load<Texture2D>("Center");
		}
		if (ScoreFont == null)
		{
			ScoreFont = MainGame.Instance.Content.Load<SpriteFont>("GFLargeFont");
		}

		base.LoadContent();
	}

	public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
	{
		base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		// While exiting, only the rebuild flag is set; pause input and the state machine are
		// skipped.
		if (IsExiting())
		{
			QuestionScreen.NeedsRebuild = true;
			return;
		}

		GamePadState GPS = GamePad.GetState(MainGame.Instance.ActivePlayer);
		KeyboardState KS = Keyboard.GetState(MainGame.Instance.ActivePlayer);
		// Stored for Draw, which shows the unplugged banner while this is false.
		oldControllerState = GPS.IsConnected;

		// && binds tighter than ||, so this fires on the frame Start or Escape goes up after being
		// held in the previous update, not while it is held.
		if (WasPadMenuHeld && GPS.IsButtonUp(Buttons.Start) || WasEscapeHeld && KS.IsKeyUp(Keys.Escape))
		{
			bool menuOpen = false;
			foreach (GameScreen screen in GetDrawableMenu().GetComponents())
				if (screen.GetType() == typeof(MainMenuScreen))
					menuOpen = true;

			if (!menuOpen)
			{
				GetDrawableMenu().AddComponent(new MainMenuScreen());
				MainGame.Instance.SoundEffects[StringLookup.Get(-245418634)].Play(0.4f, 0, 0);
				Haptics.Pulse(MainGame.Instance.ActivePlayer);
			}
		}
		WasPadMenuHeld = GPS.IsButtonDown(Buttons.Start);
		WasEscapeHeld = KS.IsKeyDown(Keys.Escape);

		AdvanceState();
	}

	// For updating the title and description on this screen each round
	protected virtual void AdvanceState()
	{
		switch (CurrentStep())
		{
			case RoundStep.Intro:
			{
				bool ret = false;
				// A null child starts the first round, and a MessagePanel fading out moves on to
				// PlayerIntro. Any other child fading out, such as the ScoreNotice left by
				// NextTurn, makes a new MessagePanel.
				if (ActiveChild == null)
					ret = true;
				else if (ActiveChild.ScreenState() == GameState.TransitionOff)
				{
					if (ActiveChild.GetType() == typeof(MessagePanel))
						SetStep(RoundStep.PlayerIntro);
					else
						ret = true;
				}

				if (ret)
				{
					// With TotalRounds 3, RoundIndex 0 and 1 give Scoring3_1 and Scoring3_2, and
					// the last round gives Scoring1.
					string passAlongName = RoundIndex < TotalRounds - 1 ? "Scoring3_" + (RoundIndex + 1) : "Scoring1";
					ActiveChild = new MessagePanel(passAlongName);
					GetDrawableMenu().AddComponent(ActiveChild);
				}
				break;
			}
			case RoundStep.PlayerIntro:
			{
				string titleString = String.Format(RoundTitleFormat, CurrentRoundNumber().ToString());
				string descript = String.Format(RoundSubtitleFormat, CurrentRoundNumber().ToString(), QuestionScreen.TimeLimit.Seconds.ToString());
				ActiveChild = new ErrorState(titleString, descript, StringLookup.Get(-245422389));
				GetDrawableMenu().AddComponent(ActiveChild);
				SetStep(RoundStep.Question);
				break;
			}
			case RoundStep.Question:
			{
				if (ActiveChild.ScreenState() == GameState.TransitionOff)
				{
					int question = QuestionScreen.PickRandomQuestion();
					ActiveChild = new QuestionScreen(question, CurrentIndex());
					GetDrawableMenu().AddComponent(ActiveChild);
					SetStep(RoundStep.Announce);
					// The question's first entry is read before the Remove below, which takes it
					// out of the pool so it is not picked again; tracker failures are ignored.
					try { MainGame.Instance.GetTracker().QueueJoinMessages(false, QuestionScreen.GetVisibleQuestions()[question][0].StartsWith("WORST")); } catch { }
					QuestionScreen.GetVisibleQuestions().Remove(question);
				}
				break;
			}
			case RoundStep.Announce:
			{
				if (ActiveChild.ScreenState() == GameState.TransitionOff)
				{
					string title = RankTitle;
					string icon = StringLookup.Get(-245422356);
					if (!IsExtraRounds())
					{
						title = FailTitle;
						icon = StringLookup.Get(-245422439);
					}
					ActiveChild = new ErrorState(SummaryTitle, title, icon);
					GetDrawableMenu().AddComponent(ActiveChild);
					SetStep(RoundStep.Play);
				}
				break;
			}
			case RoundStep.Play:
			{
				if (ActiveChild.ScreenState() == GameState.TransitionOff)
				{
					if (IsExtraRounds())
					{
						ActiveChild = new CountdownScreen(ProgressSlot(), RoundScores().Length, TotalRounds);
						if (RoundIndex >= TotalRounds)
							(ActiveChild as CountdownScreen).TargetScore *= 2;
					}
					else
					{
						ActiveChild = new GameplayScreen(ProgressSlot(), RoundScores().Length, TotalRounds);
						if (RoundIndex >= TotalRounds)
							(ActiveChild as GameplayScreen).TargetScore *= 2;
					}
					GetDrawableMenu().AddComponent(ActiveChild);
					SetStep(RoundStep.Score);
				}
				break;
			}
			case RoundStep.Score:
			{
				if (ActiveChild.ScreenState() == GameState.TransitionOff)
				{
					int score = ActiveChild.GetType() == typeof(GameplayScreen)
						? (ActiveChild as GameplayScreen).GetScore()
						: (ActiveChild as CountdownScreen).GetScore();
					ActiveChild = new ScoreNotice(this, score);
					GetDrawableMenu().AddComponent(ActiveChild);
					SetStep(RoundStep.NextTurn);
					try { MainGame.Instance.GetTracker().QueueSlotMessages(score); } catch { }
				}
				break;
			}
			case RoundStep.NextTurn:
			{
				if (ActiveChild.ScreenState() != GameState.TransitionOff)
					break;

				// With 3 slots, currentIndex reaching 3 ends the round. A main round returns to
				// Intro for the next RoundIndex, and a bonus round goes to Results.
				SetCurrentIndex(CurrentIndex() + 1);
				if (CurrentIndex() < RoundScores().Length)
				{
					SetStep(RoundIndex >= TotalRounds ? RoundStep.BonusIntro : RoundStep.PlayerIntro);
					break;
				}
				if (RoundIndex >= TotalRounds)
				{
					SetStep(RoundStep.Results);
					break;
				}

				SetStep(RoundStep.Intro);
				SetCurrentIndex(0);
				RoundIndex++;
				// Reaching TotalRounds starts the bonus phase with a final announcement instead of
				// Intro.
				if (RoundIndex >= TotalRounds)
				{
					SetStep(RoundStep.BonusIntro);
					ActiveChild = new ErrorState(FinalTitle, FinalSubtitle, StringLookup.Get(-245422454));
					GetDrawableMenu().AddComponent(ActiveChild);
				}
				break;
			}
			case RoundStep.BonusIntro:
			{
				if (ActiveChild.ScreenState() == GameState.TransitionOff)
				{
					SetStep(RoundStep.Announce);
					// Bonus turns skip PlayerIntro and Question and go straight to Announce.
					ActiveChild = new MessagePanel(StringLookup.Get(-245422406) + CurrentRoundNumber() + StringLookup.Get(-245422412));
					GetDrawableMenu().AddComponent(ActiveChild);
				}
				break;
			}
			case RoundStep.Results:
			{
				if (ActiveChild.ScreenState() != GameState.TransitionOff)
					break;
				// Results runs twice: first after the last ScoreNotice fades, which builds the
				// ranking panel, and then after that panel fades, which closes this screen.
				if (ActiveChild.GetType() == typeof(OptionsPanel))
				{
					ExitScreen();
					break;
				}
				ShowResults();
				break;
			}
		}
	}

	void ShowResults()
	{
		int[] scores = RoundScores();

		// Order the players from the lowest score upwards
		List<int> ranking = new List<int>(scores.Length);
		// A selection sort by score, lowest first: each pass takes the lowest unranked score, and
		// the strict < keeps the lower index first on ties.
		for (int place = 0; place < scores.Length; place++)
		{
			int best = -1;
			int bestScore = 100000;
			for (int player = 0; player < scores.Length; player++)
			{
				if (scores[player] < bestScore && !ranking.Contains(player))
				{
					best = player;
					bestScore = scores[player];
				}
			}
			ranking.Add(best);
		}

		string winners = StringLookup.Get(-245422406) + (ranking[0] + 1);
		// Appends every slot tied with the lowest score, since the ranking is sorted. With scores
		// 300, 100 and 100, the ranking is 1, 2, 0, and players 2 and 3 are named.
		if (scores.Length > 1)
			for (int tie = 1; tie < ranking.Count && scores[ranking[tie]] == scores[ranking[0]]; tie++)
				winners += StringLookup.Get(-245422504) + (ranking[tie] + 1);
		winners += StringLookup.Get(-245422506);

		string[] lines = new string[ranking.Count];
		for (int i = 0; i < ranking.Count; i++)
		{
			int place = i + 1;
			string suffix;
			// Only the last digit of the place chooses the suffix, so place 11 takes the same
			// suffix as place 1.
			switch (place % 10)
			{
				case 1: suffix = StringLookup.Get(-245422536); break;
				case 2: suffix = StringLookup.Get(-245422589); break;
				case 3: suffix = StringLookup.Get(-245422582); break;
				default: suffix = StringLookup.Get(-245422563); break;
			}
			int score = scores[ranking[i]];
			lines[i] = string.Format(StringLookup.Get(-245422525), place.ToString() + suffix, (ranking[i] + 1).ToString(), score, ScoreRank(score));
		}

		ActiveChild = new OptionsPanel(winners, lines);
		GetDrawableMenu().AddComponent(ActiveChild);
		try { MainGame.Instance.GetTracker().QueueScoreMessages(TotalRounds, scores); } catch { }
	}

	protected static string ScoreRank(int score)
	{
		int[] limits = { 1, 500, 800, 1000, 1400, 1800, 2200, 2500, 2800, 3100, 3400, 3600, 3800,
			4000, 4200, 4400, 4700, 5000, 5300, 5600, 6000, 6400, 6800, 7200, 7600, 8000 };
		int[] names = { -245422543, -245422113, -245422142, -245422102, -245422192, -245422202, -245422157,
			-245422161, -245422248, -245422262, -245422266, -245422224, -245422227, -245422305, -245422332,
			-245422282, -245422303, -245423918, -245423921, -245423880, -245423896, -245423977, -245423944,
			-245423966, -245424055, -245424001, -245424030 };

		// Returns the name at the first limit the score is below: 0 gives names[0] and 950 gives
		// names[3]. There are 27 names against 26 limits, so a score of 8000 or more gets the last
		// name.
		for (int i = 0; i < limits.Length; i++)
			if (score < limits[i])
				return StringLookup.Get(names[i]);
		return StringLookup.Get(names[names.Length - 1]);
	}

	public override void Draw(GameTime gameTime)
	{
		for (int x = 0; x < RoundScores().Length; x++)
			DrawSlot(x);

		MainGame.Instance.GetSpriteBatch().Draw(PanelTexture, PanelPosition, Color.White);

		// The below figures out which list to pull in order to print out "Round #/#"
		string textRoundString, textMaxRoundString;
		// During bonus rounds RoundIndex exceeds TotalRounds - 1, so the shown round is held at
		// TotalRounds.
		int roundNumberForPrinting = RoundIndex + 1 <= TotalRounds ? RoundIndex + 1 : TotalRounds;
		textRoundString = roundNumberForPrinting.ToString();
		textMaxRoundString = TotalRounds.ToString();

		// Shifts the number left by its own width, so its right edge sits at PanelPosition +
		// ScoreOffset, or 15 pixels further left while RoundIndex is below 8.
		Vector2 positionParse = -Vector2.UnitX * (ScoreFont.MeasureString(textRoundString).X + (RoundIndex < 8 ? 15 : 0));
		MainGame.Instance.GetSpriteBatch().DrawString(ScoreFont, textRoundString,
			PanelPosition + ScoreOffset + positionParse,
			Color.Black);
		MainGame.Instance.GetSpriteBatch().DrawString(TotalFont, textMaxRoundString, PanelPosition + TotalOffset,
			new Color(100, 100, 100));
		if (!oldControllerState)
		{
			PlayerIndex oldPlayerIndex = MainGame.Instance.ActivePlayer;
			if (!titlesForUnpluggedPlayers.ContainsKey(oldPlayerIndex))
				titlesForUnpluggedPlayers.Add(oldPlayerIndex, string.Format("Player {0} unplugged!?!?", oldPlayerIndex));
			SpriteFont oldTitleFont = ScoreFont;
			Vector2 principalPosition = new Vector2(0, 725 - oldTitleFont.LineSpacing);
			Vector2 additivePosition = Vector2.Zero;
			// The banner slides right by up to 90 pixels on even seconds and back on odd ones,
			// eased by SmoothStep; it is drawn near the bottom and again at the top.
			if (gameTime.TotalGameTime.Seconds % 2 == 0)
				additivePosition.X += 90 * MathHelper.SmoothStep(0, 1, ((float)gameTime.TotalGameTime.Milliseconds) / 1000);
			else
				additivePosition.X += 90 * MathHelper.SmoothStep(1, 0, ((float)gameTime.TotalGameTime.Milliseconds) / 1000);

			MainGame.Instance.GetSpriteBatch().DrawString(ScoreFont, titlesForUnpluggedPlayers[oldPlayerIndex],
				principalPosition + additivePosition, Color.Black);
			principalPosition = new Vector2(0, -5);
			MainGame.Instance.GetSpriteBatch().DrawString(ScoreFont, titlesForUnpluggedPlayers[oldPlayerIndex],
				principalPosition + additivePosition, Color.Black);
		}
		base.Draw(gameTime);
	}

	protected void DrawSlot(int index)
	{
		Vector2 principalPosition = RowOrigin;
		int num = RoundScores()[index];
		Color clr = GetPlayerColor(index);
		string s_str = "#" + (index + 1);
		// Taken before index is adjusted for the second column, so the marker compares the real
		// slot number.
		bool boolForSlot = index == CurrentIndex();

		// Up to 15 rows fit in a column; slot 17 goes in the second column, third row.
		if (index >= 15)
		{
			principalPosition.X = principalPosition.X + (RowBackground.Width + 4);
			index -= 15;
		}
		principalPosition.Y = principalPosition.Y + (RowBackground.Height + 4) * index;

		MainGame.Instance.GetSpriteBatch().Draw(RowBackground, principalPosition, clr);
		// And now the score
		DrawDigits(num, 4, MainGame.Instance.GetSpriteBatch(),
			principalPosition + NumberOffset, Color.White);
		// And the player!
		MainGame.Instance.GetSpriteBatch().DrawString(LabelFont, s_str, principalPosition + LabelOffset,
			Color.Black);
		if (boolForSlot)
			MainGame.Instance.GetSpriteBatch().Draw(SelectionMarker, principalPosition + MarkerOffset, Color.White);
	}

	protected void DrawDigits(int num, int maxDigit, SpriteBatch spriteBatch, Vector2 location, Color clr)
	{
		for (int x = 0; x < maxDigit; x++)
		{
			// Prints exactly maxDigit digits with leading zeros, 13 pixels apart: 345 with 4
			// digits shows 0345, and 12345 shows 2345.
			spriteBatch.Draw(DigitTextures[(num / (int)Math.Pow(10, (maxDigit - 1) - x)) % 10], location, clr);
			location.X += 13;
		}
	}

	public static Color GetPlayerColor(int index)
	{
		// Each channel is 26 plus a value modulo 230, so it stays within 26 to 255. Slot 0 gives
		// (26, 126, 226) and slot 1 gives (96, 209, 177).
		int red = index * 300;
		int green = 100 + index * 313;
		int blue = 200 + index * 181;
		red = 26 + red % 230;
		green = 26 + green % 230;
		blue = 26 + blue % 230;
		return new Color((byte)red, (byte)green, (byte)blue);
	}

	public static int GetDefaultDelay()
	{
		return defaultDelay;
	}

	static void SetDefaultDelay(int numValue)
	{
		defaultDelay = numValue;
	}
}
