/*
 * Runs a timed two-marker minigame: after a three-second countdown the player steers two markers,
 * one with the left stick or W/A/S/D and one with the right stick or the arrow keys, toward a
 * central target while a score rises toward a goal computed by CalculateScore. HandleInput stores
 * the two direction vectors only while IsReady holds, and Update moves the racers by them. Update
 * starts the win timer once both markers sit inside the target or the score reaches TargetScore,
 * and calls ExitScreen when that timer has run out. Draw records positions into a ring buffer,
 * then paints the trail, the target outline, the score and the countdown, all faded by the screen
 * transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

public sealed partial class CountdownScreen : GameScreen
{
    /// <summary>
    /// Current score.
    /// </summary>
    private float score;

    /// <summary>
    /// Index of the newest trail entry.
    /// </summary>
    private int trailIndex;

    /// <summary>
    /// How many points are needed to win.
    /// </summary>
    public int TargetScore = 400;

    /// <summary>
    /// Countdown value last time it was played.
    /// </summary>
    private int lastCountdownSecond = 3;

    /// <summary>
    /// Lap count given to the constructor and passed on to both racers.
    /// </summary>
    private int lapCount;

    /// <summary>
    /// Limits of each difficulty tier.
    /// </summary>
    public static readonly int[] SmallTierLimits = { 04, 08, 14, 20 };
    /// <summary>
    /// Count thresholds for the middle size tier; like the other tables, lower counts earn larger
    /// multipliers.
    /// </summary>
    public static readonly int[] MediumTierLimits = { 03, 05, 07, 10 };
    /// <summary>
    /// Count thresholds for the largest size tier.
    /// </summary>
    public static readonly int[] LargeTierLimits = { 01, 02, 03, 04 };

    /// <summary>
    /// Time for winning animation.
    /// </summary>
    private static readonly TimeSpan WinDuration = TimeSpan.FromSeconds(1.5);

    /// <summary>
    /// Interval between two recorded trail positions.
    /// </summary>
    private static readonly TimeSpan TrailInterval = TimeSpan.FromMilliseconds(80);

    /// <summary>
    /// Content shared by every instance; LoadContent fills each one only while it is still null, so
    /// it loads once per process.
    /// </summary>
    private static Texture2D markerTexture = null;
    private static Texture2D targetTexture = null;
    private static Texture2D pixelTexture = null;
    private static SpriteFont countdownFont = null;
    private static SpriteFont scoreFont = null;

    /// <summary>
    /// Radius of the target.
    /// </summary>
    private float targetRadius = 50;

    /// <summary>
    /// Direction each side is moving.
    /// </summary>
    private Vector2 leftDirection = Vector2.Zero;
    /// <summary>
    /// Direction of the right marker, same units as leftDirection: a thumbstick value or -1/0/1 per
    /// axis from the keys.
    /// </summary>
    private Vector2 rightDirection = Vector2.Zero;

    /// <summary>
    /// Counts down until the next trail position is recorded.
    /// </summary>
    private TimeSpan trailTimer = TrailInterval;

    /// <summary>
    /// Remembers the last positions of both markers.
    /// </summary>
    private Vector2[] trail = new Vector2[20];

    /// <summary>
    /// Drawing origin and rotation pivot for the left marker sprite.
    /// </summary>
    private static readonly Vector2 LeftOrigin = new Vector2(356, 50);
    /// <summary>
    /// Drawing origin for the right marker, which is drawn flipped horizontally.
    /// </summary>
    private static readonly Vector2 RightOrigin = new Vector2(044, 50);

    /// <summary>
    /// Index 0 is the left marker and index 1 the right; the trail stores their positions as pairs
    /// in the same order.
    /// </summary>
    private Racer[] racers;

    /// <summary>
    /// Countdown before starting.
    /// </summary>
    private TimeSpan countdown = TimeSpan.FromSeconds(3f);

    /// <summary>
    /// Equal to WinDuration means the win sequence has not started; once it drops below, Update
    /// keeps decrementing it until the screen exits.
    /// </summary>
    private TimeSpan winTimer = WinDuration;

    /// <summary>
    /// Delay before the score starts to increase.
    /// </summary>
    private TimeSpan startDelay = TimeSpan.FromSeconds(1.3);

    public int GetLapCount() { return lapCount; }
    private void SetLapCount(int value) { lapCount = value; }

    /// <summary>
    /// Truncates the float score, so 399.9 reads as 399 and does not yet reach a target of 400.
    /// </summary>
    public int GetScore() { return (int)score; }
    public void SetScore(int value) { score = value; }

    private Racer[] GetRacers() { return racers; }
    private void SetRacers(Racer[] value) { racers = value; }

    /// <summary>
    /// True only after the countdown has finished and before the win timer has started; input,
    /// scoring, movement and the marker rocking all depend on it.
    /// </summary>
    public Boolean IsReady()
    {
        return countdown <= TimeSpan.Zero && winTimer == WinDuration;
    }

    /// <summary>
    /// The size picks a tier and a base multiplier (x1, x2 or x3), then the first limit that the
    /// count does not exceed multiplies by (limits.Length - i). Example: base 400, size 10, count 4
    /// gives 800, then 4 &lt;= 5 at i = 1, so 800 * 3 = 2400. With a count above every limit no
    /// extra multiplier applies: size 20, count 5 gives 1200.
    /// </summary>
    public static int CalculateScore(int baseScore, int count, int size)
    {
        int[] limits = null;

        if (size <= 6) { limits = CountdownScreen.SmallTierLimits; }
        else if (size <= 15) { baseScore *= 2; limits = CountdownScreen.MediumTierLimits; }
        else { baseScore *= 3; limits = CountdownScreen.LargeTierLimits; }

        for (int i = 0; i < limits.Length; i++)
        {
            if (count <= limits[i])
            {
                baseScore *= (limits.Length - i);
                break;
            }
        }

        return baseScore;
    }

    public CountdownScreen(int laps, int size, int count) : base()
    {
        this.SetLapCount(laps);

        this.SetRacers(new Racer[2]);
        GetRacers()[0] = new Racer(true, this.GetLapCount());
        GetRacers()[1] = new Racer(false, this.GetLapCount());
        // Seeds every trail pair with the start positions, so the first frames draw all trail
        // sprites on the markers rather than at (0, 0).
        for (int i = 0; i < trail.Length; i += 2) { trail[i] = GetRacers()[0].Position; trail[i + 1] = GetRacers()[1].Position; }

        //
        // Set score.
        //
        SetScore(0);

        SetTransitionOnTime(TimeSpan.FromMilliseconds(600f)); SetTransitionOffTime(TimeSpan.FromMilliseconds(160f));
        SetIsPopup(true);

        // TargetScore starts at its field default of 400 and is replaced by the tier-scaled value.
        TargetScore = CalculateScore(TargetScore, count, size);

        // The song is only started when the game owns the media player, and plays once without
        // repeating.
        if (MediaPlayer.GameHasControl)
        {
            MediaPlayer.Play(MainGame.Instance.Songs[StringLookup.Get(-245416277)]);
            MediaPlayer.IsRepeating = false;
            MainGame.Instance.MusicStarted = true;
        }
    }

    public override void LoadContent()
    {
        if (markerTexture == null)
        {
            markerTexture = MainGame.Instance.Content.Load<Texture2D>(StringLookup.Get(-245425317));
        }
        if (targetTexture == null)
        {
            targetTexture = MainGame.Instance.Content.Load<Texture2D>(StringLookup.Get(-245425322));
        }
        if (countdownFont == null)
        {
            countdownFont = MainGame.Instance.Content.Load<SpriteFont>(StringLookup.Get(-245425286));
        }
        if (scoreFont == null)
        {
            scoreFont = MainGame.Instance.Content.Load<SpriteFont>(StringLookup.Get(-245417722));
        }
        if (pixelTexture == null)
        {
            // A 1x1 white texture that Draw stretches and tints into a full-screen overlay.
            Texture2D texture = new Texture2D(MainGame.Instance.GraphicsDevice, 1, 1);
            pixelTexture = texture;
            texture.SetData(new Color[] { Color.White });
        }

        base.LoadContent();
    }

    public override void HandleInput(InputState input)
    {
        if (IsReady())
        {
            //
            // Get Input
            //
            GamePadState gamePad = GamePad.GetState(MainGame.Instance.ActivePlayer);
            KeyboardState keyboard = Keyboard.GetState(MainGame.Instance.ActivePlayer);
            // A connected gamepad takes priority over the keyboard for steering.
            if (gamePad.IsConnected)
            {
                leftDirection = gamePad.ThumbSticks.Left;
                rightDirection = gamePad.ThumbSticks.Right;
                // Thumbstick Y is positive upward while screen Y grows downward, so it is negated
                // to match the key mapping.
                leftDirection.Y *= -1;
                rightDirection.Y *= -1;
            }
            else
            {
                // Both vectors are reset each frame so that released keys stop movement; diagonals
                // combine to (±1, ±1).
                rightDirection = leftDirection = Vector2.Zero;
                if (keyboard[Keys.W] == KeyState.Down) { leftDirection.Y -= 1f; }
                if (keyboard[Keys.S] == KeyState.Down) { leftDirection.Y += 1f; }
                if (keyboard[Keys.A] == KeyState.Down) { leftDirection.X -= 1f; }
                if (keyboard[Keys.D] == KeyState.Down) { leftDirection.X += 1f; }
                if (keyboard[Keys.Up] == KeyState.Down) { rightDirection.Y -= 1f; }
                if (keyboard[Keys.Down] == KeyState.Down) { rightDirection.Y += 1f; }
                if (keyboard[Keys.Left] == KeyState.Down) { rightDirection.X -= 1f; }
                if (keyboard[Keys.Right] == KeyState.Down) { rightDirection.X += 1f; }
            }

            // F1 sets the score straight to the target, which makes the next Update begin the win
            // sequence.
            if (keyboard[Keys.F1] == KeyState.Down) { SetScore(TargetScore); }
        }

        base.HandleInput(input);
    }

    public override void UnloadContent()
    {
        try
        {
            // Any exception from stopping the media player is swallowed.
            if (MediaPlayer.GameHasControl) MediaPlayer.Stop();
        }
        catch { }
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        //
        // Countdown
        //
        if (countdown > TimeSpan.Zero)
        {
            countdown -= gameTime.ElapsedGameTime;
        }

        // Checked before decrementing, so the exit happens on the frame after the timer reaches
        // zero or below.
        if (winTimer <= TimeSpan.Zero)
        {
            ExitScreen();
        }
        if (winTimer < WinDuration)
        {
            winTimer -= gameTime.ElapsedGameTime;
        }

        // 
        // Normal game play
        // 
        if (IsReady())
        {
            // 
            // Increase score after a short delay.
            // 
            if (startDelay > TimeSpan.Zero)
            {
                // The score only starts rising once this delay has elapsed after the countdown.
                startDelay -= gameTime.ElapsedGameTime;
            }
            else
            {
                // Adds TargetScore / 8.5 points per second, so the score reaches the target about
                // 8.5 seconds after the delay; for 400 that is about 47 points per second.
                score += (float)gameTime.ElapsedGameTime.TotalSeconds * ((float)TargetScore / 8.5f);
            }

            //
            // Update positions
            // 
            GetRacers()[0].Position += leftDirection * 220 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Markers move at up to 220 pixels per second along each axis, scaled by the stick or
            // key direction.
            GetRacers()[1].Position += rightDirection * 220 * (float)gameTime.ElapsedGameTime.TotalSeconds;

            Boolean allOnTarget = true; int i;
            for (i = 0; i < GetRacers().Length; i++)
            {
                GetRacers()[i].Update(gameTime);
                if (!this.IsOnTarget(GetRacers()[i])) { allOnTarget = false; }
            }

            // The first decrement moves winTimer below WinDuration, which ends IsReady and lets
            // the block above keep the timer running.
            if (allOnTarget) { winTimer -= gameTime.ElapsedGameTime; }

            // Reaching the target clamps the score and starts the win timer, unless the markers
            // already started it this frame.
            if (this.GetScore() >= TargetScore && winTimer == WinDuration)
            {
                this.SetScore(TargetScore);
                winTimer -= gameTime.ElapsedGameTime;
            }
        }

        // 
        // Timer sound
        // 
        if (lastCountdownSecond != countdown.Seconds)
        {
            // lastCountdownSecond starts at 3, matching the initial countdown, so the tick first
            // plays as the countdown drops below 3 s, then at 1 and 0; the pitch rises 0.1, 0.4,
            // 0.7. Once the countdown has stopped at zero or below, Seconds stays at 0 and no
            // further tick plays.
            lastCountdownSecond = countdown.Seconds;

            MainGame.Instance.SoundEffects[StringLookup.Get(-245416260)].Play(0.8f, -0.2f + 0.3f * (3 - lastCountdownSecond), 0);

            Haptics.Pulse(MainGame.Instance.ActivePlayer);
        }

        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    public override void Draw(GameTime gameTime)
    {
        // Fades from full white to transparent as the transition position goes from 0 to 1.
        Color fade = Color.White * (1f - GetTransitionPosition());

        MainGame.Instance.GetSpriteBatch().Draw(pixelTexture, new Rectangle(0, 0, MainGame.Instance.GetWidth(), MainGame.Instance.GetHeight()), fade * 0.7f);
        MainGame.Instance.GetSpriteBatch().Draw
        (
            MainGame.Instance.Background, new Rectangle(0, 0, MainGame.Instance.GetWidth(), MainGame.Instance.GetHeight()),
            Color.White * 0.5f
        );

        //
        // Record the current positions in the trail
        //
        trailTimer -= gameTime.ElapsedGameTime;
        if (trailTimer <= TimeSpan.Zero)
        {
            // Adding the interval rather than resetting keeps the 80 ms cadence when a frame
            // overshoots.
            trailTimer += TrailInterval;
            // Steps by 2 over 20 slots (10 pairs); because the index stays even, trailIndex + 1
            // never leaves the array.
            trailIndex = (trailIndex + 2) % trail.Length;
            trail[trailIndex] = GetRacers()[0].Position; trail[trailIndex + 1] = GetRacers()[1].Position;
        }

        //
        // Draw the trail
        //
        Color color; int i;
        for (i = 0; i < trail.Length; i += 2)
        {
            color = fade;
            // Only the newest pair is drawn at full fade; older ones at a quarter of it.
            if (i != trailIndex) { color = Color.White * ((1f - GetTransitionPosition()) * 0.25f); }
            // While ready, the markers rock by up to 0.0785 radians (about 4.5 degrees), scaled by
            // |ms - 500| / 500, which swings from 1 to 0 and back each second; the left one turns
            // positive and the right one negative.
            MainGame.Instance.GetSpriteBatch().Draw(markerTexture, trail[i], null, color, !this.IsReady() ?
                (0) : (+0.07853982f *
               (Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500f)), CountdownScreen.LeftOrigin, 1f, SpriteEffects.None, 0);

            MainGame.Instance.GetSpriteBatch().Draw(markerTexture, trail[i + 1], null, color, !this.IsReady() ? (0)
                : (-0.07853982f *
              (Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500f)), CountdownScreen.RightOrigin, 1f, SpriteEffects.FlipHorizontally, 0);
        }

        //
        // Target outline
        //
        Vector2 center = MainGame.Instance.GetCenter();
        // Square around the target circle, grown by 3 pixels per side: radius 50 gives a 106-pixel
        // box.
        Rectangle target = new Rectangle
        (
            (int)(center.X - targetRadius - 03), (int)(center.Y - targetRadius - 03),
            (int)(2 * targetRadius) + 06, (int)(2 * targetRadius) + 06
        );
        // Steady while ready; otherwise it blinks in the second half of each 500 ms while the
        // score is below target, and is hidden once the target is reached.
        if (this.IsReady() ||
            ((this.GetScore() < TargetScore) && gameTime.TotalGameTime.Milliseconds % 500 > 250))
        {
            MainGame.Instance.GetSpriteBatch().Draw(targetTexture, target, fade);
        }

        // 
        // Score Text
        // 
        String text = StringLookup.Get(-245425301) + String.Format(StringLookup.Get(-245425312), this.GetScore());
        Vector2 width = CountdownScreen.scoreFont.MeasureString(text);
        // Blinks only when the game is neither ready nor counting down and the score is below
        // target, as during the win timer started by both markers reaching the target.
        if (this.IsReady() || this.countdown > TimeSpan.Zero ||
            this.GetScore() >= TargetScore || gameTime.TotalGameTime.Milliseconds % 500 > 250)
        {
            // Shadow copy 3 pixels down and right, blended toward translucent black as the screen
            // is visible. Both copies pulse in scale between 1 and 1.25 each second.
            MainGame.Instance.GetSpriteBatch().DrawString(CountdownScreen.scoreFont,
                text, MainGame.Instance.GetCenter() +
               Vector2.UnitY * (targetRadius + 60) +
               Vector2.One * 03, Color.Lerp(fade,
                Color.Black * 0.3f, 1f - GetTransitionPosition()),
             0, width / 2f, 1f + Math.Abs((float)gameTime.TotalGameTime.TotalSeconds % 1f - 0.5f) / 2f,
              SpriteEffects.None, 0
            );
            MainGame.Instance.GetSpriteBatch().DrawString(CountdownScreen.scoreFont,
                text, MainGame.Instance.GetCenter() + Vector2.UnitY *
               (targetRadius + 60f), ((IsReady() || this.countdown > TimeSpan.Zero) ? (MainGame.Instance.AlertColor) :
                (Color.Black)), 0, width / 2f, 1f + Math.Abs((float)gameTime.TotalGameTime.TotalSeconds % 1f - 0.5f) / 2f,
              SpriteEffects.None, 0);
        }

        // 
        // Countdown
        // 
        if (countdown > TimeSpan.Zero)
        {
            // Seconds + 1 shows 3, 2, 1 for the remaining whole seconds, and the scale shrinks
            // from 8 toward 0 within each second, so 2.4 s shows a 3 at scale 3.2.
            Int32 seconds = countdown.Seconds + 1; float scale = countdown.Milliseconds / 1000f;

            Vector2 size = countdownFont.MeasureString(seconds.ToString());
            MainGame.Instance.GetSpriteBatch().DrawString
            (
                countdownFont, seconds.ToString(), MainGame.Instance.GetCenter(),
                MainGame.Instance.BackgroundColor, 0, size / 2f, 8f * scale, SpriteEffects.None, 0
            );
        }

        base.Draw(gameTime);
    }

    /// <summary>
    /// A racer counts as on target when its distance from the screen center is at most
    /// targetRadius.
    /// </summary>
    private bool IsOnTarget(Racer racer)
    {
        Vector2 center = MainGame.Instance.GetCenter();
        return (racer.Position - center).Length() <= targetRadius;
    }

    private sealed partial class Racer
    {
        public Vector2 Position = default(Vector2);
        private object tag = null;

        private TimeSpan turnTimer = TimeSpan.Zero;

        private static readonly TimeSpan MinTurnTime = TimeSpan.FromMilliseconds(500);

        private static readonly TimeSpan MaxTurnTime = TimeSpan.FromMilliseconds(2200);

        private bool isLeft;

        private int laps;

        private DriftDirection direction;

        /// <summary>
        /// These four weights add up to 1.
        /// </summary>
        private static readonly float[] TurnWeights = new float[] { 0.25f, 0.20f, 0.30f, 0.25f };

        public Racer(bool left, int lapCount)
        {
            this.SetLeft(left); this.SetDirection(DriftDirection.None); this.SetLaps(lapCount);

            if (IsLeft() == false)
            {
                // The two markers start on opposite diagonals: the right one at 1.5 times the
                // center and the left one at half of it.
                Position = MainGame.Instance.GetCenter() * 1.5f;
            }
            else
            {
                Position = MainGame.Instance.GetCenter() * 0.5f;
            }
        }
    }
}
