/*
 * The main XNA game class fixes a 1280x720 back buffer, registers a component host, gamer services
 * and a presence tracker, and loads every texture, sound and song before showing the main menu.
 * Each Update pushes a presence mode to signed-in gamers, adds the title screen once the opening
 * time has passed and the host is empty, and starts looping music for the current menu mode. Draw
 * paints one of three backgrounds chosen by state: the animated striped menu, the sliding title
 * with clouds, or the opening tile reveal. Component drawing from base.Draw runs inside the same
 * open SpriteBatch, after the background. Cloud and GamerContext reach the game through the static
 * Instance, and several parts share Random.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

using TimeSpan = System.TimeSpan;
using Guide = Microsoft.Xna.Framework.GamerServices.Guide;
using SignedInGamer = Microsoft.Xna.Framework.GamerServices.SignedInGamer;
using FriendGamer = Microsoft.Xna.Framework.GamerServices.FriendGamer;
using NetworkSessionProperties = Microsoft.Xna.Framework.Net.NetworkSessionProperties;
using GamerCollection = Microsoft.Xna.Framework.GamerServices.GamerCollection<Microsoft.Xna.Framework.GamerServices.SignedInGamer>;
using Gamer = Microsoft.Xna.Framework.GamerServices.Gamer;
using GamerPresenceMode = Microsoft.Xna.Framework.GamerServices.GamerPresenceMode;

public sealed partial class MainGame : Game
{
	private GraphicsDeviceManager graphics;
	/// <summary>
	/// Set in the constructor. Cloud, GamerContext and the static helpers all read it, so a second
	/// MainGame would replace the one they use.
	/// </summary>
	public static MainGame Instance;
	public readonly Point ScreenSize;
	/// <summary>
	/// One shared generator used by the opening reveal, cloud placement and friend trimming.
	/// </summary>
	public readonly Random Random = new Random ();
	public readonly Color BackgroundColor = new Color (176, 210, 242);
	public readonly Color AlertColor = new Color (225, 80, 80);
	public PlayerIndex ActivePlayer;
	public GameTime CurrentTime = new GameTime ();
	public Texture2D Logo;
	public readonly Dictionary<string, SoundEffect> SoundEffects = new Dictionary<string, SoundEffect> ();
	/// <summary>
	/// Each name is both the key in SoundEffects and the content asset path passed to Content.Load
	/// in LoadContent; SongNames works the same way for Songs.
	/// </summary>
	public readonly string[] SoundNames = { StringLookup.Get (-245416260), StringLookup.Get (-245419945), StringLookup.Get (-245418180), StringLookup.Get (-245418634), StringLookup.Get (-245419760) };
	public readonly Dictionary<string, Song> Songs = new Dictionary<string, Song> ();
	public readonly string[] SongNames = { StringLookup.Get (-245416277), StringLookup.Get (-245416353), StringLookup.Get (-245416384) };
	public readonly string[] Labels = { StringLookup.Get (-245416338), StringLookup.Get (-245416428), StringLookup.Get (-245416444), StringLookup.Get (-245416396), StringLookup.Get (-245415969), StringLookup.Get (-245415997), StringLookup.Get (-245415945), StringLookup.Get (-245416033), StringLookup.Get (-245416051), StringLookup.Get (-245416015), StringLookup.Get (-245416103), StringLookup.Get (-245416114), StringLookup.Get (-245416068), StringLookup.Get (-245416084), StringLookup.Get (-245416173), StringLookup.Get (-245416185) };
	public Texture2D Background;
	public bool MusicStarted;
	private ComponentHost host;
	private Texture2D pixel;
	/// <summary>
	/// Cells of the 16x9 opening grid that are not yet revealed. The constructor fills it with all
	/// 144 cells, and nothing here refills it, so the reveal runs once per game.
	/// </summary>
	private readonly List<Point> hiddenTiles = new List<Point> (144);
	/// <summary>
	/// These 30 cells form the ring around innerTiles and stay hidden until late in the reveal.
	/// </summary>
	private readonly Point[] outerTiles = new Point[] { new Point (7, 4), new Point (8, 4), new Point (9, 4), new Point (10, 4), new Point (11, 4), new Point (12, 4), new Point (6, 5), new Point (7, 5), new Point (8, 5), new Point (9, 5), new Point (10, 5), new Point (11, 5), new Point (12, 5), new Point (13, 5), new Point (6, 8), new Point (7, 8), new Point (8, 8), new Point (9, 8), new Point (10, 8), new Point (11, 8), new Point (12, 8), new Point (13, 8), new Point (5, 6), new Point (5, 7), new Point (6, 6), new Point (6, 7), new Point (13, 6), new Point (13, 7), new Point (14, 6), new Point (14, 7) };
	private readonly Point[] innerTiles = new Point[] { new Point (7, 6), new Point (8, 6), new Point (9, 6), new Point (10, 6), new Point (11, 6), new Point (12, 6), new Point (7, 7), new Point (8, 7), new Point (9, 7), new Point (10, 7), new Point (11, 7), new Point (12, 7) };
	/// <summary>
	/// Used as a set, since every value is null. Draw paints a white square over each cell in it.
	/// </summary>
	private readonly Dictionary<Point, object> revealedTiles = new Dictionary<Point, object> (144);
	private PresenceTracker tracker;
	private Texture2D stripeTexture;
	private Texture2D streakFrame;
	private Texture2D streakFill;
	private Texture2D streakOverlay;
	private Texture2D streakSlot;
	private Texture2D streakMarker;
	private GameState2 state;
	private Texture2D columnTexture;
	private Texture2D spinnerTexture;
	private Texture2D[] rowTextures;
	/// <summary>
	/// Draw uses only the Y of each entry, plus 165, giving rows at y = 175, 420 and 665.
	/// </summary>
	private readonly Vector2[] rowPositions = new Vector2[]
	{
		new Vector2 (650f, 10f),
		new Vector2 (650f, 255f),
		new Vector2 (650f, 500f)
	};
	/// <summary>
	/// LoadContent sets this so the opening background stretches to exactly 1280x720.
	/// </summary>
	private Vector2 openingScale = Vector2.One;
	private Cloud[] clouds;
	/// <summary>
	/// Offsets are measured from the streak frame's position: fillOffset places the pulsing fill
	/// and overlay, and slotOffset places the top-left marker slot, with a 25 px step between
	/// slots.
	/// </summary>
	private readonly Vector2 fillOffset = new Vector2 (69f, 25f);
	private readonly Vector2 slotOffset = new Vector2 (220f, 15f);
	private readonly Vector2 slotSpacing = Vector2.One * 25f;
	private Texture2D openingBackground;
	private Texture2D cloudTexture;
	private readonly TimeSpan slideDuration = TimeSpan.FromSeconds (5.0);
	/// <summary>
	/// Starting offset of the title slide, which DrawTitle interpolates toward zero over
	/// slideDuration.
	/// </summary>
	private Vector2 slideStart = new Vector2 (-200f, 800f);
	private Texture2D titleTexture;
	private Texture2D titleBackground;
	private SpriteBatch spriteBatch;
	/// <summary>
	/// Length of the opening. It also gates the title screen and the music, and DrawTitle times its
	/// slide from the end of this period.
	/// </summary>
	private TimeSpan openingDuration = TimeSpan.FromSeconds (3.4);

	public static bool IsTrial () => Guide.IsTrialMode;
	
	public MainGame()
	{
		Instance = this;
		graphics = new GraphicsDeviceManager (this);
		ScreenSize = new Point (1280, 720);
		graphics.PreferredBackBufferWidth = ScreenSize.X;
		graphics.PreferredBackBufferHeight = ScreenSize.Y;
		Content.RootDirectory = StringLookup.Get (-245416318);
		host = new ComponentHost (this);
		Components.Add (host);
		Components.Add (new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent (this));
		Components.Add (tracker = new PresenceTracker ());
		Haptics.Initialize (this);
		// Starting in Opening makes the first frames draw the tile reveal.
		SetState (GameState2.Opening);
		// Adds the cells row by row, x from 0 to 15 and y from 0 to 8, which matches 80 px tiles
		// covering 1280x720.
		for (int i = 0; i < 9; i++)
			for (int j = 0; j < 16; j++)
				hiddenTiles.Add (new Point (j, i));
	}

	/// <summary>
	/// Starts a sync for the gamer at ActivePlayer. It skips the sync if the tracker or monitor is
	/// missing, no gamer is signed in there, a sync is already running, or the monitor is already
	/// enabled for that same gamer.
	/// </summary>
	internal static void SyncActiveGamer(bool force)
	{
		GamerContext context = new GamerContext ();
		if (Instance.GetTracker () == null || Instance.GetTracker ().GetMonitor () == null)
			return;
		var sessionGamer = Instance.GetTracker ().GetMonitor ().GetGamer ();
		context.Gamer = Gamer.SignedInGamers[Instance.ActivePlayer];
		if (context.Gamer == null)
			return;
		if (Instance.GetTracker ().GetMonitor ().IsSyncing () || sessionGamer == context.Gamer && Instance.GetTracker ().GetMonitor ().Enabled)
			return;
		// A Tag that is not a ProgressRecord goes to HandleNewGamer first. Tag is read again on
		// the next check, after this call.
		if (context.Gamer.Tag != null && !(context.Gamer.Tag is ProgressRecord))
			Instance.GetTracker ().HandleNewGamer (context.Gamer);
		// The earlier return already covered the monitor being enabled for this same gamer, so the
		// last clause means that, without force, any enabled monitor skips the register.
		if (context.Gamer.Tag == null || !context.Gamer.Privileges.AllowOnlineSessions || !force && sessionGamer != context.Gamer && Instance.GetTracker ().GetMonitor ().Enabled)
			return;
		// The callback is bound to this context, so the status queued when the sync finishes
		// belongs to the gamer captured here.
		Instance.GetTracker ().GetMonitor ().Register (new Callback (context.OnSyncFinished), false);
	}

	public SpriteBatch GetSpriteBatch ()
	{
		return spriteBatch;
	}

	private void SetSpriteBatch(SpriteBatch batch)
	{
		spriteBatch = batch;
	}

	public void SetState(GameState2 newState)
	{
		state = newState;
	}

	public GameState2 GetState ()
	{
		return state;
	}

	internal PresenceTracker GetTracker()
	{
		return tracker;
	}
	
	private void SetTracker(PresenceTracker newTracker)
	{
		tracker = newTracker;
	}

	public static IsolatedStorageFile GetStorage ()
	{
		return IsolatedStorageFile.GetUserStoreForApplication ();
	}

	public int GetWidth ()
	{
		return ScreenSize.X;
	}

	public int GetHeight ()
	{
		return ScreenSize.Y;
	}

	public Vector2 GetCenter ()
	{
		// Integer halves of the fixed size, giving (640, 360).
		return new Vector2 (GetWidth () / 2, GetHeight () / 2);
	}

	protected override void Initialize ()
	{
		base.Initialize ();
	}

	protected override void LoadContent ()
	{
		SetSpriteBatch (new SpriteBatch (GraphicsDevice));
		Background = Content.Load<Texture2D> (StringLookup.Get (-245418786));
		// A 1x1 white texture, stretched to draw the opening tiles and the left-edge line.
		pixel = new Texture2D (GraphicsDevice, 1, 1);
		pixel.SetData (new Color[] { Color.White });
		stripeTexture = Content.Load<Texture2D> (StringLookup.Get (-245416131));
		columnTexture = Content.Load<Texture2D> (StringLookup.Get (-245416158));
		streakOverlay = Content.Load<Texture2D> (StringLookup.Get (-245417775));
		streakFrame = Content.Load<Texture2D> (StringLookup.Get (-245417787));
		streakFill = Content.Load<Texture2D> (StringLookup.Get (-245417745));
		streakSlot = Content.Load<Texture2D> (StringLookup.Get (-245417838));
		streakMarker = Content.Load<Texture2D> (StringLookup.Get (-245417853));
		spinnerTexture = Content.Load<Texture2D> (StringLookup.Get (-245417807));
		rowTextures = new Texture2D[3];
		rowTextures[0] = Content.Load<Texture2D> (StringLookup.Get (-245417894));
		rowTextures[1] = Content.Load<Texture2D> (StringLookup.Get (-245417918));
		rowTextures[2] = Content.Load<Texture2D> (StringLookup.Get (-245417866));
		cloudTexture = Content.Load<Texture2D> (StringLookup.Get (-245417881));
		titleTexture = Content.Load<Texture2D> (StringLookup.Get (-245417966));
		titleBackground = Content.Load<Texture2D> (StringLookup.Get (-245417972));
		openingBackground = Content.Load<Texture2D> (StringLookup.Get (-245417923));
		// Example: a 640x360 background gives a scale of (2, 2).
		openingScale = new Vector2 (1280f / openingBackground.Width, 720f / openingBackground.Height);
		Logo = Content.Load<Texture2D> (StringLookup.Get (-245417946));
		// Dictionary.Add throws on a duplicate key, so every name in SoundNames and SongNames must
		// be distinct.
		foreach (string key in SoundNames)
			SoundEffects.Add (key, Content.Load<SoundEffect> (key));
		foreach (string key in SongNames)
			Songs.Add (key, Content.Load<Song> (key));
		// The questions are loaded and the menu is shown only after all assets exist.
		QuestionScreen.LoadQuestionsFromXml ();
		MainMenu2.ShowMainMenu ();
	}

	protected override void Update (GameTime gameTime)
	{
		foreach (SignedInGamer gamer in Gamer.SignedInGamers)
			gamer.Presence.PresenceMode = (GamerPresenceMode)38;
		CurrentTime = gameTime;
		// This runs only while the host holds no components. The title screen is added once after
		// the opening, and again only if the host later empties.
		if (host.ComponentCount () < 1 && gameTime.TotalGameTime >= openingDuration)
		{
			bool flag = TitleScreen.IsFirstRun;
			host.AddComponent (new TitleScreen ());
			// The warning screen goes on top of the title, and only on a first run while the
			// current time is not past WarningScreen.EventDate.
			if (flag && System.DateTime.Now <= WarningScreen.EventDate)
				host.AddComponent (new WarningScreen ());
		}
		// MusicStarted allows one Play attempt per stop. It is cleared once the player reports
		// Playing or the mode returns to 0. A nonzero mode with no matching song leaves it set, so
		// that mode gets no retry.
		if (MediaPlayer.GameHasControl && MediaPlayer.State != MediaState.Playing && !MusicStarted && gameTime.TotalGameTime >= openingDuration && (int)MainMenu2.GetMode () != 0)
		{
			if (MainMenu2.GetMode () == Difficulty.Drinkards_Theme)
				MediaPlayer.Play (Songs [StringLookup.Get (-245416353)]);
			else if (MainMenu2.GetMode () == Difficulty.New_Drinkards)
				MediaPlayer.Play (Songs [StringLookup.Get (-245416384)]);
			MediaPlayer.IsRepeating = true;
			MusicStarted = true;
		}
		else if (MediaPlayer.State == MediaState.Playing || (int)MainMenu2.GetMode () == 0)
			MusicStarted = false;
		base.Update (gameTime);
	}

	protected override void Draw (GameTime gameTime)
	{
		// The main menu skips the clear. It is painted edge to edge by stripes that start at x =
		// -150.
		if (GetState () != GameState2.MainMenu)
			GraphicsDevice.Clear (Color.White);
		GetSpriteBatch ().Begin ();
		Vector2 vector;
		int i, j;
		float num;
		int k, num2;
		Point value;
		int y, x, y2;
		if (GetState () == GameState2.MainMenu)
		{
			vector = new Vector2 (-150f, 0f);
			while (vector.X < 1280f)
			{
				// The scale (1, 2) doubles the stripe's height, while each step advances by the
				// unscaled width.
				GetSpriteBatch ().Draw (stripeTexture, vector, null, Color.White, 0f, Vector2.Zero, Vector2.One + Vector2.UnitY, SpriteEffects.None, 0f);
				vector.X += stripeTexture.Width;
			}
			for (i = 0; i < rowPositions.Length; i++)
			{
				// The middle row (i == 1) spins and scrolls the opposite way. Spinners turn 1.31
				// times per second, and the row sprites shift 2, 2.5 and 3 times per second.
				DrawSpinnerRow ((int)rowPositions [i].Y + 165, gameTime, 1.31f * ((i == 1) ? -1f : 1f));
				DrawRow ((MenuRow)i, (int)rowPositions [i].Y + 165, 1400, (i == 1) ? (-150) : 10, 2f + 0.5f * i, gameTime);
			}
			// The lit count is the seconds field halved, 0 to 29, so all 24 slots light from
			// second 48 onward.
			DrawStreak (gameTime, rowPositions [1] + new Vector2 (150f, -30f), gameTime.TotalGameTime.Seconds / 2);
			for (j = 0; j < 5; j++)
				DrawColumn (213 * (j + 1));
			GetSpriteBatch ().Draw (Background, new Rectangle (0, 0, GetWidth (), GetHeight ()), Color.White);
		}
		else if (GetState () == GameState2.GameMenu)
			DrawTitle (gameTime);
		else if (GetState () == GameState2.Opening)
		{
			GetSpriteBatch ().Draw (openingBackground, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, openingScale, SpriteEffects.None, 0f);
			num = MathHelper.Clamp ((float)(gameTime.TotalGameTime.TotalSeconds / openingDuration.TotalSeconds), 0f, 1f);
			// Nothing is revealed in the first half of the opening, after which the remaining half
			// is mapped onto 0 to 1. Example: at 2.55 s the progress is 0.75, num becomes 0.5, and
			// the hidden target drops to 72.
			num = ((num < 0.5f) ? 0f : ((num - 0.5f) * 2f));
			k = 2;
			// Phase one reveals only cells outside both rings and stops once 44 remain, which are
			// the 42 ring cells plus 2 ordinary cells. Random picks that land on ring cells are
			// simply retried.
			while ((1f - num) * 144f < hiddenTiles.Count && hiddenTiles.Count - k > innerTiles.Length + outerTiles.Length)
			{
				if (!innerTiles.Contains (hiddenTiles [num2 = Random.Next (hiddenTiles.Count)]) && !outerTiles.Contains (hiddenTiles [num2]))
				{
					revealedTiles.Add (hiddenTiles [num2], null);
					hiddenTiles.RemoveAt (num2);
				}
			}
			// Phase two adds the outer ring and stops at 14 hidden, which is the inner 12 plus 2
			// leftovers, and those leftovers go in the final phase.
			while ((1f - num) * 144f < hiddenTiles.Count && hiddenTiles.Count - k > innerTiles.Length)
			{
				if (!innerTiles.Contains (hiddenTiles [num2 = Random.Next (hiddenTiles.Count)]))
				{
					revealedTiles.Add (hiddenTiles [num2], null);
					hiddenTiles.RemoveAt (num2);
				}
			}
			// The last phase takes any remaining cell until the hidden count reaches the
			// time-based target, and it empties the grid when num reaches 1.
			while ((1f - num) * 144f < hiddenTiles.Count)
			{
				revealedTiles.Add (hiddenTiles [num2 = Random.Next (hiddenTiles.Count)], null);
				hiddenTiles.RemoveAt (num2);
			}
			y = 80;
			for (y2 = 0; y2 < 9; y2++)
				for (x = 0; x < 16; x++)
				{
					value = new Point (x, y2);
					if (revealedTiles.ContainsKey (value))
						GetSpriteBatch ().Draw (pixel, new Rectangle (value.X * y, value.Y * y, y, y), Color.White);
				}
		}
		base.Draw (gameTime);
		// A 1 px white line at the left edge is drawn on every frame that is not running slowly.
		if (!gameTime.IsRunningSlowly)
			GetSpriteBatch ().Draw (pixel, new Rectangle (0, 0, 1, GetHeight ()), Color.White);
		GetSpriteBatch ().End ();
	}

	/// <summary>
	/// Returns at most five friends. Any exception returns whatever was collected so far, which may
	/// be an empty list.
	/// </summary>
	public static List<FriendGamer> GetOnlineFriends (SignedInGamer gamer)
	{
		List<FriendGamer> list = new List<FriendGamer> ();
		try
		{
			list.AddRange (gamer.GetFriends ());
			// Offline friends are dropped from the end backward, and only while more than five
			// remain.
			for (int num = list.Count - 1; num >= 0 && list.Count > 5; num--)
			{
				if (!list [num].IsOnline)
					list.RemoveAt (num);
			}
			// Random picks then trim the list to five. Next(Count - 1) never selects the last
			// entry.
			for (; list.Count > 5; list.RemoveAt (Instance.Random.Next (list.Count - 1)))
			{
			}
		}
		catch (Exception)
		{
		}
		return list;
	}

	private void DrawStreak(GameTime gameTime, Vector2 pos, int streak)
	{
		Vector2 position = pos;
		GetSpriteBatch ().Draw (streakFrame, position, Color.White);
		Rectangle tinyProgress = new Rectangle ((int)(position.X + fillOffset.X), (int)(position.Y + fillOffset.Y), streakFill.Width, streakFill.Height);
		// The fraction |ms - 500| / 500 falls from 1 to 0 and back to 1 each second. Example: at
		// ms 250 it is 0.5, giving half the fill height.
		int num = (int)(tinyProgress.Height * ((float)Math.Abs (gameTime.TotalGameTime.Milliseconds - 500) / 500f));
		// Moving Y down by the removed height keeps the fill anchored at the bottom.
		tinyProgress.Y += tinyProgress.Height - num;
		tinyProgress.Height = num;
		GetSpriteBatch ().Draw (streakFill, tinyProgress, Color.White * 0.3f);
		GetSpriteBatch ().Draw (streakOverlay, position + fillOffset, Color.White);
		for (int h = 0; h < 3; h++)
			for (int v = 0; v < 8; v++)
			{
				Vector2 slot = position + slotOffset + Vector2.UnitX * slotSpacing * h + Vector2.UnitY * slotSpacing * v;
				GetSpriteBatch ().Draw (streakSlot, slot, Color.White);
				Color color = Color.White;
				// Slots are numbered down each of the 3 columns of 8, and slots at or past streak
				// are drawn at half alpha.
				if (h * 8 + v >= streak)
					color = Color.White * 0.5f;
				GetSpriteBatch ().Draw (streakMarker, slot, color);
			}
	}

	private void DrawColumn(int x)
	{
		int width = columnTexture.Width;
		int height = columnTexture.Height;
		// Tiles start centred on y = 0, and the loop runs one texture height past the bottom so
		// the column has no gap.
		for (int h = 0; h <= GetHeight () + height; h += height)
			GetSpriteBatch ().Draw (columnTexture, new Vector2 (x - width / 2f, h - height / 2f), Color.White);
	}

	private void DrawSpinnerRow(int y, GameTime gt, float speed)
	{
		int starWidth = spinnerTexture.Width;
		int starHeight = spinnerTexture.Height;
		// Starting one width off the left edge, with a centred origin, lets the rotated stars
		// cover x = 0.
		Vector2 v = new Vector2 (-starWidth, y + starHeight / 2);
		// Example: at t = 1 s with speed 1.31 the angle is 1.31 turns, which wraps to 0.31 turns,
		// about 1.95 rad.
		float angle = MathHelper.WrapAngle ((float)gt.TotalGameTime.TotalSeconds * speed * MathHelper.TwoPi);
		Vector2 origin = new Vector2 (starWidth / 2f, starHeight / 2f);
		while (v.X <= GetWidth ())
		{
			GetSpriteBatch ().Draw (spinnerTexture, v, null, Color.White, angle, origin, 1f, SpriteEffects.None, 0f);
			v.X += starWidth;
		}
	}

	private void DrawRow(MenuRow type, int yPos, int width, int advantageWidth, float changesPerSec, GameTime gameTime)
	{
		Texture2D t = rowTextures [(int)type];
		// A bottom-centre origin makes yPos the row's baseline.
		Vector2 origin = new Vector2 (t.Width / 2, t.Height);
		// The spacing is the gap plus the texture width. For the middle row the gap is -150, so a
		// texture narrower than 150 px makes the spacing negative and the row move left.
		advantageWidth = advantageWidth + t.Width;
		Vector2 position = new Vector2 (-advantageWidth, yPos);
		float frameTime = (1f / changesPerSec);
		// This is the fraction of the current period. Example: at 2 per second, frameTime is 0.5,
		// and at t = 1.2 s curPoint is 0.4. Each sprite slides one spacing per period and then
		// snaps back, so the row appears to scroll continuously.
		float curPoint = (float)(gameTime.TotalGameTime.TotalSeconds % frameTime) / frameTime;
		if (advantageWidth < 0)
			position.X -= 50;
		while (position.X + advantageWidth < width)
		{
			GetSpriteBatch ().Draw (t, position + Vector2.UnitX * advantageWidth * curPoint, null, Color.White, 0f, origin, 1f, SpriteEffects.None, 0f);
			position.X += Math.Abs (advantageWidth);
		}
	}

	private void DrawTitle(GameTime gameTime)
	{
		Vector2 v = Vector2.Zero;
		TimeSpan timeSpan = gameTime.TotalGameTime - openingDuration;
		if (timeSpan < slideDuration)
		{
			float amount = (float)(timeSpan.TotalSeconds / slideDuration.TotalSeconds);
			// Example: 2.5 s into the slide the offset is (-100, 400), and it stays at zero once
			// the slide ends.
			v = Vector2.Lerp (slideStart, Vector2.Zero, amount);
		}
		Vector2 position = new Vector2 (GetWidth () / 2 - titleTexture.Width / 2, GetHeight () - titleTexture.Height);
		// The background is widened by |v.X| so its right edge still reaches the screen edge while
		// it is shifted left.
		Rectangle rectangle = new Rectangle ((int)v.X, (int)v.Y, GetWidth () + (int)Math.Abs (v.X), GetHeight ());
		GetSpriteBatch ().Draw (titleBackground, rectangle, Color.White);
		GetSpriteBatch ().Draw (titleTexture, position + v, Color.White);
		DrawClouds (gameTime, v);
	}

	private void DrawClouds(GameTime gt, Vector2 off)
	{
		if (clouds == null)
		{
			// Created on first use, with start times staggered 50 ms apart so the 55 clouds spread
			// over 2.75 s.
			clouds = new Cloud[55];
			for (int i = 0; i < 55; i++)
				clouds [i] = new Cloud (gt, TimeSpan.FromMilliseconds (50 * i));
		}
		for (int i = 0; i < 55; i++)
		{
			// A finished cloud is replaced in the array with one starting now, and it is not drawn
			// on that frame.
			if (clouds [i].GetProgress (gt) >= 1f)
				clouds [i] = new Cloud (gt, TimeSpan.Zero);
			else
				clouds [i].Draw (gt, off);
		}
	}

	private sealed partial class GamerContext
	{
		/// <summary>
		/// Holds the gamer that OnSyncFinished reports when its callback fires.
		/// </summary>
		public SignedInGamer Gamer;

		public void OnSyncFinished ()
		{
			Instance.GetTracker ().QueueGamerStatus (Gamer.PlayerIndex);
		}
	}

	private partial struct Cloud
	{
		private TimeSpan startTime;
		private Vector2 origin;
		private Vector2 target;

		public Cloud (GameTime gameTime, TimeSpan delay)
		{
			if (MainGame.Instance.Random.NextDouble () < 0.5)
				origin = Origins [0];
			else
				origin = Origins [1];
			// The target X lies between the origin and 250 px to its right, and the target Y lies
			// between -100 and -200, above the screen.
			target = new Vector2 (MathHelper.Lerp (origin.X, origin.X + 250f, (float)MainGame.Instance.Random.NextDouble ()), MathHelper.Lerp (-100f, -200f, (float)MainGame.Instance.Random.NextDouble ()));
			startTime = gameTime.TotalGameTime + delay;
		}

		public static readonly TimeSpan Lifetime = TimeSpan.FromSeconds (5.0);
		public static readonly Vector2[] Origins = new Vector2[] { new Vector2 (610f, 220f), new Vector2 (740f, 220f) };

		public float GetProgress (GameTime gameTime)
		{
			// Returns 0 at startTime and 1 after Lifetime, and it is negative while a start delay
			// is pending.
			return (float)((gameTime.TotalGameTime - startTime).TotalSeconds / Lifetime.TotalSeconds);
		}

		public void Draw (GameTime gameTime, Vector2 off)
		{
			float progress = GetProgress (gameTime);
			if (progress < 0f)
				return;
			Texture2D texture = MainGame.Instance.cloudTexture;
			Vector2 center = new Vector2 (texture.Width / 2f, texture.Height / 2f);
			Vector2 position = Vector2.Lerp (origin, target, progress) + off;
			// The cloud fades and grows as it rises. Example: at progress 0.5, alpha is 0.5 and
			// scale is 1.0.
			MainGame.Instance.GetSpriteBatch ().Draw (texture, position, null, Color.White * (1f - progress), 0f, center, MathHelper.Lerp (0.5f, 1.5f, progress), SpriteEffects.None, 0f);
		}
	}
}
