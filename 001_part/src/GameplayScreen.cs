/*
 * Runs a timed two-racket round on a popup screen. A three-second countdown comes first, then the
 * active Bat switches every 1.3824 s of m_tsFinish while progress builds toward TargetScore.
 * HandleInput turns sticks or keys into two velocity vectors, Update moves only the active racket
 * and scores each switch, and Draw renders the rail, marks, a fading trail and the progress text.
 * The 1.5 s m_tsPropagation timer starts when the score reaches TargetScore, or when both rackets
 * are Good past the right-edge arrows. When it runs out the screen exits. Textures and fonts are
 * static and loaded once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

sealed partial class GameplayScreen : GameScreen
{
	/// <summary>
	/// Full value of the end timer. IsPlaying requires m_tsPropagation to equal it exactly, so any
	/// decrement ends play and starts the countdown to ExitScreen.
	/// </summary>
	static readonly TimeSpan PropagationWave = TimeSpan.FromSeconds(1.5);
	static readonly TimeSpan PropagationLaunch = TimeSpan.FromMilliseconds(87);

	/// <summary>
	/// Even index of the newest pair in m_v2Trail. Racket 0 is stored at even slots and racket 1 at
	/// odd slots.
	/// </summary>
	int m_iLastTrail;
	/// <summary>
	/// Score is kept as a float so per-frame fractions add up; GetScore truncates it.
	/// </summary>
	float m_fProgress;
	int m_iRallyCount;
	Vector2 m_vRacket1 = Vector2.Zero;
	Vector2 m_vRacket2 = Vector2.Zero;
	TimeSpan m_tsDrawDelay = PropagationLaunch;

	/// <summary>
	/// Ring buffer of 10 position pairs, sampled every 87 ms and drawn as a fading trail.
	/// </summary>
	Vector2[] m_v2Trail =new Vector2[20];
	/// <summary>
	/// Holds up to seven positions where a racket was not Good at a turn change. Vector2.Zero marks
	/// a free slot, and each filled slot is drawn as an X.
	/// </summary>
	Vector2[] m_v2States = new Vector2[7];

	TimeSpan m_tsCorking = TimeSpan.FromSeconds(3);
	TimeSpan m_tsPropagation = PropagationWave;
	/// <summary>
	/// Turn clock: 17.28 s is 12.5 turns of 1.3824 s. It keeps running below zero, and its absolute
	/// value is used so turns keep alternating.
	/// </summary>
	TimeSpan m_tsFinish = TimeSpan.FromSeconds(17.28f);
	int m_iLastCount = 3;

	public int TargetScore = 400;

	public int GetRallyCount()
	{
		return m_iRallyCount;
	}

	public int GetScore()
	{
		return (int)m_fProgress;
	}

	public void SetScore(int score)
	{
		m_fProgress = score;
	}

	static readonly Color LineColor = new Color(179, 71, 71);

	static Texture2D RallyTex = null, JudgeLineArrows = null, Line = null;
	static SpriteFont BigText = null, MediumText = null;
	static Vector2 RallyCenter = Vector2.Zero;

	static readonly Color JudgeLineColor = new Color(245, 251, 60, 255);

	private Bat[] m_Rackets;

	/// <summary>
	/// Both Bats get the rally count as lane. The trail is filled with their start positions so
	/// early frames do not draw copies at the origin. TargetScore comes from the base 400, goal and
	/// bet via CountdownScreen.CalculateScore.
	/// </summary>
	public GameplayScreen(int rallyCount, int bet, int goal)
	{
		m_iRallyCount = rallyCount;

		m_Rackets = new Bat[2];
		m_Rackets[0] = new Bat(true, GetRallyCount());
		m_Rackets[1] = new Bat(false, GetRallyCount());

		for (int i = 0; i < m_v2Trail.Length; i += 2)
		{
			m_v2Trail[i] = m_Rackets[0].Position;
			m_v2Trail[i + 1] = m_Rackets[1].Position;
		}

		SetScore(0);

		SetTransitionOnTime(TimeSpan.FromMilliseconds(600));
		SetTransitionOffTime(TimeSpan.FromMilliseconds(160));

		SetIsPopup(true);

		TargetScore = CountdownScreen.CalculateScore(TargetScore, goal, bet);

		if (MediaPlayer.GameHasControl)
		{
			MediaPlayer.Play(MainGame.Instance.Songs[StringLookup.Get(-245416277)]);
			MediaPlayer.IsRepeating = false;
			MainGame.Instance.MusicStarted = true;
		}
	}

	public override void LoadContent()
	{
		// RallyTex also serves as the loaded-once flag for every static asset below.
		if (RallyTex == null)
		{
			RallyTex = MainGame.Instance.Content.Load<Texture2D>("UI/Minigame/SimonSays/Rally");
			JudgeLineArrows = MainGame.Instance.Content.Load<Texture2D>("UI/Minigame/SimonSays/JudgeLineArrows");
			// A 1x1 white texture, tinted and stretched to draw rectangles and lines.
			Line = new Texture2D(MainGame.Instance.GraphicsDevice, 1, 1);
			Line.SetData<Color>(new Color[]{Color.White});
			BigText = MainGame.Instance.Content.Load<SpriteFont>("Fonts/HollywoodHeadline");
			MediumText = MainGame.Instance.Content.Load<SpriteFont>("Fonts/SegoeScript");

			RallyCenter = new Vector2(285, RallyTex.Height / 2f);
		}

		base.LoadContent();
	}

	/// <summary>
	/// True only after the countdown ends and before the end timer has started.
	/// </summary>
	public bool IsPlaying()
	{
		return m_tsCorking <= TimeSpan.Zero && m_tsPropagation == PropagationWave;
	}

	public override void UnloadContent()
	{
		try
		{
			if (MediaPlayer.GameHasControl)
			{
				MediaPlayer.Stop();
			}
		}
		catch { }
	}

	public override void HandleInput(InputState input)
	{
		if (IsPlaying())
		{
			GamePadState gps = GamePad.GetState(MainGame.Instance.ActivePlayer);
			KeyboardState kbs = Keyboard.GetState(MainGame.Instance.ActivePlayer);

			if (gps.IsConnected)
			{
				// Left stick drives m_vRacket2 and right stick drives m_vRacket1. Y is negated
				// because stick up is positive while screen Y grows downward.
				m_vRacket2 = gps.ThumbSticks.Left;
				m_vRacket1 = gps.ThumbSticks.Right;
				m_vRacket2.Y *= -1;
				m_vRacket1.Y *= -1;
			}
			else
			{
				// Without a pad, WASD drives m_vRacket2 and the arrow keys drive m_vRacket1. Each
				// axis is -1, 0 or 1, so diagonals are not normalized.
				m_vRacket1 = m_vRacket2 = Vector2.Zero;
				if (kbs[Keys.W] == KeyState.Down)
					m_vRacket2.Y -= 1;
				if (kbs[Keys.S] == KeyState.Down)
					m_vRacket2.Y += 1;
				if (kbs[Keys.A] == KeyState.Down)
					m_vRacket2.X -= 1;
				if (kbs[Keys.D] == KeyState.Down)
					m_vRacket2.X += 1;
				if (kbs[Keys.Up] == KeyState.Down)
					m_vRacket1.Y -= 1;
				if (kbs[Keys.Down] == KeyState.Down)
					m_vRacket1.Y += 1;
				if (kbs[Keys.Left] == KeyState.Down)
					m_vRacket1.X -= 1;
				if (kbs[Keys.Right] == KeyState.Down)
					m_vRacket1.X += 1;
			}

			// Holding F1 sets the score to TargetScore, which starts the end timer in the next
			// Update.
			if (kbs[Keys.F1] == KeyState.Down)
			{
				SetScore(TargetScore);
			}
		}

		base.HandleInput(input);
	}

	public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
	{
		if (m_tsCorking > TimeSpan.Zero)
		{
			m_tsCorking -= gameTime.ElapsedGameTime;
		}

		if (m_tsPropagation <= TimeSpan.Zero)
			ExitScreen();

		// Once started, the end timer counts down every frame, even outside play.
		if (m_tsPropagation < PropagationWave)
			m_tsPropagation -= gameTime.ElapsedGameTime;

		if (IsPlaying())
		{
			// Turn index before this frame's time step, compared with tick2 to detect a switch.
			// Example: 17.28 s gives 12 % 2 = 0; 15.8 s gives 11 % 2 = 1.
			int tick = (int)(Math.Abs(m_tsFinish.TotalSeconds) / 1.3824f) % 2;

			m_tsFinish -= gameTime.ElapsedGameTime;
			// Progress starts about 6.03 s into the round (17.28 - 11.25) and rises by 0.8 ×
			// TargetScore per 11.25 s. For TargetScore 400 that is about 28.4 per second.
			if (m_tsFinish.TotalSeconds < 11.25)
				m_fProgress += ((float)(gameTime.ElapsedGameTime.TotalSeconds) * 0.8f) * (TargetScore / 11.25f);


			int tick2 = (int)(Math.Abs(m_tsFinish.TotalSeconds) / 1.3824f) % 2;

			// Index 0 moves with m_vRacket2 and index 1 with m_vRacket1, at 375 px per second per
			// unit of input. The inactive racket does not move.
			m_Rackets[tick2].Position += (tick2 == 0 ? m_vRacket2 : m_vRacket1) * 375 * (float)gameTime.ElapsedGameTime.TotalSeconds;

			m_Rackets[tick2].Update(gameTime, m_Rackets[Math.Abs(tick2 - 1)].Position);

			if (tick != tick2)
			{
				MainGame.Instance.SoundEffects[SoundBankEntries.SoundBankPong1].Play(0.8f, 0, 0);
				// At a switch, the racket whose turn just ended is checked. If it is not Good, its
				// position fills the first free mark slot and progress rises by TargetScore/25,
				// doubled per slot. For TargetScore 400 that is 16, 32, 64, up to 1024 for the
				// seventh slot; once all seven are full, nothing more is added.
				if (!m_Rackets[tick].Good)
				{
					float value = TargetScore / 25.0f;

					for (int i = 0, j = 1; i < m_v2States.Length; i++, j *= 2)
					{
						if (m_v2States[i] == Vector2.Zero)
						{
							m_fProgress += value * j;
							m_v2States[i] = m_Rackets[tick].Position;
							break;
						}
					}
				}
			}

			// This X threshold equals the left edge of the arrows drawn by DrawJudgeRail.
			if (m_Rackets[0].Good && m_Rackets[0].Position.X >= MainGame.Instance.GetWidth() - JudgeLineArrows.Width
				&& m_Rackets[1].Good && m_Rackets[1].Position.X >= MainGame.Instance.GetWidth() - JudgeLineArrows.Width)
			{
				m_tsPropagation -= gameTime.ElapsedGameTime;
			}

			// Clamps the score to TargetScore, and starts the end timer only on the first frame
			// the target is reached.
			if (GetScore() >= TargetScore)
			{
				SetScore(TargetScore);
				if (m_tsPropagation == PropagationWave)
				{
					m_tsPropagation -= gameTime.ElapsedGameTime;
				}
			}
		}

		// Beep pitch rises each second: -0.2 + 0.3 × (3 - seconds), so 2 gives 0.1, 1 gives 0.4
		// and 0 gives 0.7. The count starts at 3, so the first beep comes when the countdown drops
		// below 3 s.
		if (m_iLastCount != m_tsCorking.Seconds)
		{
			m_iLastCount = m_tsCorking.Seconds;

			MainGame.Instance.SoundEffects[SoundBankEntries.SoundBankBeep].Play(0.8f, -0.2f + (0.3f * (3 - m_iLastCount)), 0);

			Haptics.Pulse(MainGame.Instance.ActivePlayer);
		}

		base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
	}

	public override void Draw(GameTime gameTime)
	{
		Color desaturate = Color.White * (1f - GetTransitionPosition());

		MainGame.Instance.GetSpriteBatch().Draw(Line,
			new Rectangle(0, 0, MainGame.Instance.GetWidth(), MainGame.Instance.GetHeight()), desaturate * 0.7f);

		// Adding the interval back, rather than resetting it, keeps the average rate at one sample
		// per 87 ms despite frame jitter.
		m_tsDrawDelay -= gameTime.ElapsedGameTime;
		if (m_tsDrawDelay <= TimeSpan.Zero)
		{
			m_tsDrawDelay += PropagationLaunch;
			m_iLastTrail = (m_iLastTrail + 2) % m_v2Trail.Length;
			m_v2Trail[m_iLastTrail] = m_Rackets[0].Position;
			m_v2Trail[m_iLastTrail + 1] = m_Rackets[1].Position;
		}

		DrawJudgeRail();

		for (int i = 0; i < m_v2States.Length; i++)
		{
			if (m_v2States[i] != Vector2.Zero)
			{
				// Two diagonals of a 76 px square centered on the mark form an X.
				DrawBox(m_v2States[i].X - 38, m_v2States[i].Y - 38, m_v2States[i].X + 38, m_v2States[i].Y + 38, 8, LineColor * (1f - GetTransitionPosition()));
				DrawBox(m_v2States[i].X + 38, m_v2States[i].Y - 38, m_v2States[i].X - 38, m_v2States[i].Y + 38, 8, LineColor * (1f - GetTransitionPosition()));
			}
		}

		// Rotation wobble is a triangle wave over each second: 0 at 500 ms and about 0.063 rad at
		// each second's start and end.
		float shake = 0.06283186f * ((float)(Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500.0f));

		// The integer part picks the active racket, and the fraction is progress within a turn.
		// While m_tsFinish is positive its magnitude falls, so the fraction goes from 1 to 0. The
		// flip below keeps it falling once m_tsFinish is negative and its magnitude grows.
		float tick = (float)(Math.Abs(m_tsFinish.TotalSeconds) / 1.3824f);
		int current = Math.Abs((int)tick) % 2;
		tick -= (int)tick;
		if (m_tsFinish < TimeSpan.Zero)
			tick = 1 - tick;

		for (int i = 0; i < m_v2Trail.Length; i += 2)
		{
			Color c = desaturate;
			// Only the newest pair is drawn at full strength; older pairs are drawn at 15%. The
			// active racket is brighter (1.0 vs 0.3), and only it wobbles during play.
			if (i != m_iLastTrail)
				c *= 0.15f;

			MainGame.Instance.GetSpriteBatch().Draw(RallyTex, m_v2Trail[i], null, c * (current == 0 ? 1.0f : 0.3f),
				!IsPlaying() || current == 1 ? 0 : shake, RallyCenter, 0.9f, SpriteEffects.FlipHorizontally, 0);

			MainGame.Instance.GetSpriteBatch().Draw(RallyTex, m_v2Trail[i + 1], null, c * (current == 1 ? 1.0f : 0.3f),
				!IsPlaying() || current == 0 ? 0 : -shake, RallyCenter, 0.9f, SpriteEffects.None, 0);
		}

		if (IsPlaying())
		{
			// A ghost of the active racket shrinks from scale 4.15 to 0.9 over each turn.
			MainGame.Instance.GetSpriteBatch().Draw(RallyTex, m_Rackets[current].Position, null, desaturate * 0.4f, shake, RallyCenter, 0.9f + (tick * 3.25f), current == 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
		}

		float dif = (m_Rackets[0].Position - m_Rackets[1].Position).Length();

		// A line joins the rackets once they are 260 px or more apart. Its opacity rises from 0 at
		// 260 px to 0.6 at 325 px.
		if (dif >= 260)
		{
			DrawBox(m_Rackets[0].Position.X, m_Rackets[0].Position.Y, m_Rackets[1].Position.X, m_Rackets[1].Position.Y,
				5, LineColor * MathHelper.Lerp(0, 0.6f, (dif - 260.0f) / 65.0f));
		}

		string textmess = "Setting " + string.Format("Progress {0}", GetScore());
		Vector2 textsize = MediumText.MeasureString(textmess);

		// The text always shows during countdown or play, or once the target is met. Otherwise it
		// blinks, visible when the millisecond count mod 500 exceeds 250.
		if (IsPlaying() || m_tsCorking > TimeSpan.Zero || GetScore() >= TargetScore || gameTime.TotalGameTime.Milliseconds % 500 > 250)
		{
			// This is a shadow copy offset by 3 px. Both copies pulse in scale between 1 and 1.25
			// each second.
			MainGame.Instance.GetSpriteBatch().DrawString(MediumText, textmess,
				MainGame.Instance.GetCenter() + Vector2.UnitY * 110 + Vector2.One * 3, Color.Lerp(desaturate, Color.Black * 0.3f, 1 - GetTransitionPosition()), 0, textsize / 2, 1 + Math.Abs(((float)gameTime.TotalGameTime.TotalSeconds % 1) - 0.5f) / 2, SpriteEffects.None, 0);

			MainGame.Instance.GetSpriteBatch().DrawString(MediumText, textmess,
				MainGame.Instance.GetCenter() + Vector2.UnitY * 110,
				IsPlaying() || m_tsCorking > TimeSpan.Zero ? MainGame.Instance.AlertColor : Color.Black,
				0, textsize / 2, 1 + Math.Abs(((float)gameTime.TotalGameTime.TotalSeconds % 1) - 0.5f) / 2, SpriteEffects.None, 0);
		}

		if (m_tsCorking > TimeSpan.Zero)
		{
			// Seconds + 1 shows the ceiling, so 2.4 s left shows 3. The digit shrinks from scale 8
			// toward 0 within each second.
			int texttick = m_tsCorking.Seconds + 1;
			float textscale = m_tsCorking.Milliseconds / 1000.0f;
			Vector2 textsize2 = BigText.MeasureString(texttick.ToString());

			MainGame.Instance.GetSpriteBatch().DrawString(BigText, texttick.ToString(), MainGame.Instance.GetCenter(),
				MainGame.Instance.BackgroundColor, 0, textsize2 / 2, 8 * textscale, SpriteEffects.None, 0);
		}

		base.Draw(gameTime);
	}

	/// <summary>
	/// Draws one line segment from (left, top) to (right, bottom). The 1x1 texture is rotated to
	/// the segment's angle, scaled to length by thickness, and centered on the midpoint.
	/// </summary>
	private void DrawBox(float left, float top, float right, float bottom, float thickness, Color color)
	{
		float angle = (float)Math.Atan2(bottom - top, right - left);
		Vector2 test = new Vector2(right - left, bottom - top);
		float length = test.Length();

		MainGame.Instance.GetSpriteBatch().Draw(Line,
			new Vector2(left + right, top + bottom) / 2.0f, null, color,
			angle, Vector2.One / 2, new Vector2(length, thickness), SpriteEffects.None, 0);
	}

	/// <summary>
	/// Draws a yellow band centered vertically, twice racket 0's Thickness tall and edged by 1 px
	/// black lines. A same-height middle slice of the arrows texture sits at the right edge.
	/// </summary>
	private void DrawJudgeRail()
	{
		int judgeOffset = m_Rackets[0].Thickness();

		int displayWidth = MainGame.Instance.GetWidth();
		int displayHeight = MainGame.Instance.GetHeight();

		Rectangle display = new Rectangle(0, displayHeight / 2 - judgeOffset, displayWidth, judgeOffset * 2);

		// Draw JudgeLine background.

		Rectangle drawpart = new Rectangle(displayWidth - JudgeLineArrows.Width, displayHeight / 2 - judgeOffset, JudgeLineArrows.Width, judgeOffset * 2);

		Rectangle matchline = new Rectangle(0, JudgeLineArrows.Height / 2 - judgeOffset, JudgeLineArrows.Width, judgeOffset * 2);

		MainGame.Instance.GetSpriteBatch().Draw(Line, new Rectangle(0, display.Y - 1, displayWidth, 1), Color.Black * (1f - GetTransitionPosition()));

		MainGame.Instance.GetSpriteBatch().Draw(Line, new Rectangle(0, display.Y + judgeOffset * 2, displayWidth, 1), Color.Black * (1f - GetTransitionPosition()));

		MainGame.Instance.GetSpriteBatch().Draw(Line, display, JudgeLineColor * (1f - GetTransitionPosition()));

		MainGame.Instance.GetSpriteBatch().Draw(JudgeLineArrows, drawpart, matchline, Color.White * (1f - GetTransitionPosition()));
	}

	sealed partial class Bat
	{
		static readonly TimeSpan FlareRange = TimeSpan.FromMilliseconds(300);
		static readonly TimeSpan FlareCooldown = TimeSpan.FromMilliseconds(1200);
		static readonly float[] QualityThresholds = { 0.17f, 0.18f, 0.3f, 0.35f };

		public readonly bool IsLeft;
		public readonly int Lane;
		TimeSpan m_tsFlare = TimeSpan.Zero;
		public Vector2 Position;

		BatState m_dsFlaring;
		object m_sState;
		
		public Bat(bool left, int lane)
		{
			IsLeft = left;
			SetState(BatState.None);
			Lane = lane;
			// Both bats start at x 100; the left one sits 50 px above center and the other 50 px
			// below it.
			Position = new Vector2(100, MainGame.Instance.GetHeight() / 2 - 50);
			if (!IsLeft)
				Position.Y += 100;
		}
	}
}
