/*
 * Fades in the title screen, slowly only on the program's first showing. It waits for any of four
 * players to press select, records that player as active, and replaces itself with a MatchScreen.
 * Draw layers the panel background, an outlined image, three fixed labels and a pulsing "Press A"
 * prompt, all sliding down while transitioning off.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class TitleScreen : GameScreen
{
	public TitleScreen()
	{
		// IsFirstRun is static, so only the first TitleScreen gets the 8 s fade-in.
		if (IsFirstRun)
			SetTransitionOnTime(TimeSpan.FromSeconds(8));
		else
			SetTransitionOnTime(TimeSpan.FromMilliseconds(500));
		IsFirstRun = false;
		SetTransitionOffTime(TimeSpan.FromMilliseconds(500));

		MainGame.Instance.SetState(GameState2.GameMenu);
	}

	public static bool IsFirstRun = true;

	static Texture2D Back = null;
	static SpriteFont Title = null;
	static readonly Vector2 M1 = new Vector2(170, 604), M2 = new Vector2(565, 612.5f), M3 = new Vector2(831, 605.5f);
	
	public override void LoadContent()
	{
		ErrorState.Init();
		
		// Shared static assets load once; the panel texture belongs to QuestionScreen and is
		// loaded here if it is absent.
		if (QuestionScreen.PanelTexture == null)
			QuestionScreen.PanelTexture = MainGame.Instance.Content.Load<Texture2D>("bg");
		if (Back == null)
			Back = MainGame.Instance.Content.Load<Texture2D>("Rocky/Rocky_Back");
		if (Title == null)
			Title = MainGame.Instance.Content.Load<SpriteFont>("Fonts/Title");
		base.LoadContent();
	}
	
	public override void HandleInput(InputState input)
	{
		if (ScreenState() == GameState.Active)
		{
			int player = -1;
			// The lowest player index pressing select wins.
			for (int i = 0; i < 4; i++)
			{
				if (input.IsSelectPressed((PlayerIndex)i))
				{
					player = i;
					break;
				}
			}

			if (player >= 0)
			{
				MainGame.Instance.SoundEffects[SoundBankEntries.SoundBankPang].Play(0.6f, 0, 0);
				MainGame.Instance.ActivePlayer = (PlayerIndex)player;

				Haptics.Pulse(MainGame.Instance.ActivePlayer);
				
				ExitScreen();
				GetDrawableMenu().AddComponent(new MatchScreen());
			}
		}

		base.HandleInput(input);
	}

	public override void Draw(GameTime gameTime)
	{
		byte alpha = GetTransitionAlpha();
		if (ScreenState() == GameState.TransitionOn)
		{
			// With a long fade-in, the screen stays fully transparent until on-time × position is
			// at most the off-time. After that, alpha is 256 × (1 - that product / off-time).
			// Example: 8 s × 0.05 = 0.4 s against 0.5 s gives alpha 51.
			if (GetTransitionOnTime() > GetTransitionOffTime())
			{
				if (GetTransitionOnTime().TotalSeconds * GetTransitionPosition() > GetTransitionOffTime().TotalSeconds)
					alpha = 0;
				else
					alpha = (byte)(0x100 * (1.0 - ((GetTransitionOnTime().TotalSeconds * GetTransitionPosition()) / GetTransitionOffTime().TotalSeconds)));
			}
		}

		Color color = Color.White * (alpha / 255.0f);
		Color outlinecolor = Color.Black * (alpha / 255.0f);
		Color indented = new Color(75, 75, 75) * (alpha / 255.0f);

		Vector2 zero = (MainGame.Instance.GetCenter() - new Vector2((QuestionScreen.PanelTexture.Width / 2), (QuestionScreen.PanelTexture.Height / 2)));

		Vector2 fadeout = Vector2.Zero;
		// Transitioning off slides everything down by up to 600 px.
		if (ScreenState() == GameState.TransitionOff)
			fadeout = Vector2.UnitY * GetTransitionPosition() * 600.0f;

		MainGame.Instance.GetSpriteBatch().Draw(QuestionScreen.PanelTexture, zero + fadeout, color);

		MainGame.Instance.GetSpriteBatch().Draw(Back, zero + fadeout, outlinecolor);

		SpriteFont font = ErrorState.DefaultFont;
		MainGame.Instance.GetSpriteBatch().DrawString(font, "微短裙", M1 + fadeout, indented, 0, Vector2.Zero, 0.76f, SpriteEffects.None, 0);
		MainGame.Instance.GetSpriteBatch().DrawString(font, "破工具", M2 + fadeout, indented * 0.8f, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
		MainGame.Instance.GetSpriteBatch().DrawString(font, "光猪头", M3 + fadeout, indented * 0.9f, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

		// During every sixth second, the prompt's height follows a triangle wave that reaches 0 at
		// 500 ms. Otherwise it stays at 0.625 scale.
		Vector2 PressText = 0.625f * new Vector2(1, ((double)gameTime.TotalGameTime.Seconds) % 6 == 0 ? Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500.0f : 1);
		MainGame.Instance.GetSpriteBatch().DrawString(Title, "Press A", MainGame.Instance.GetCenter() + new Vector2(-20, 205) + fadeout, indented, 0, Title.MeasureString("Press A") / 2, PressText, SpriteEffects.None, 0);

		base.Draw(gameTime);
	}
}
