/*
 * Shows one question as a timed pop-up: a panel with a title and body, a ring of dots that empties
 * as TimeLimit runs out, and input that lets the active player shorten or end the wait. Static
 * state holds the full question table loaded from XML, the subset currently visible (filtered by
 * MainMenu2.PageStates unless in trial mode), the highest id and the two latest trial picks.
 * PickRandomQuestion returns ids from that visible set, and the constructor rejects any other id.
 * The countdown starts in Update once the screen has almost finished transitioning on, and the
 * screen exits itself when the limit has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed class QuestionScreen : GameScreen
{
    #region Fields

    private readonly string title;

    private readonly string body;

    private readonly int questionId;
    private bool started;
    private bool soundPlayed;

    /// <summary>
    /// Game time at which the countdown began. It stays zero until Update starts it, and
    /// HandleInput moves it backwards to shorten the remaining time.
    /// </summary>
    private TimeSpan startTime;

    /// <summary>
    /// Remaining uses of the A shortcut. Each use removes 1.1 seconds, so at most 14 × 1.1 = 15.4
    /// seconds can be skipped.
    /// </summary>
    private int skipsLeft = 14;
    #endregion

    #region Constructor

    /// <summary>
    /// Creates a QuestionScreen for the question and player passed.
    /// </summary>
    /// <param name="card"></param>
    /// <param name="Player"></param>
    public QuestionScreen(int card, int Player)
    {
        SetTransitionOnTime(TimeSpan.FromMilliseconds(400));
        SetTransitionOffTime(TimeSpan.FromMilliseconds(400));
        SetIsPopup(true); //pops up immediately
        // Rebuilding first makes the visible set match the current page flags, so a card that was
        // just locked is rejected with ArgumentException.
        if (NeedsRebuild)
            RebuildVisible();
        if (!visibleQuestions.ContainsKey(card))
            throw new ArgumentException();
        questionId = card;
        MainGame.Instance.SoundEffects[StringLookup.Get(-245419945)].Play(0.6f, 0f, 0f);
        MainGame.Instance.SoundEffects[StringLookup.Get(-245418634)].Play(0.7f, 0f, 0f);
        // Index 0 of each question array is the title and index 1 the body, in the order
        // LoadQuestionsFromXml stores them.
        title = visibleQuestions[questionId][0].Trim();
        body = visibleQuestions[questionId][1].Trim();
        // resolve player ids
        if (Player >= 0)
            body = body.Replace(StringLookup.Get(-245419966), (1 + Player).ToString());
        else
        {
            // With no player given, a placeholder at the very start of the body is replaced by one
            // fixed text and any remaining occurrences by another. A non-negative Player instead
            // fills its placeholder with the 1-based number, so 0 becomes 1.
            if (body.StartsWith(StringLookup.Get(-245419911)))
                body = body.Remove(0, 11).Insert(0, StringLookup.Get(-245419921));
            body = body.Replace(StringLookup.Get(-245419911), StringLookup.Get(-245420029));
        }


        // The prefix is added after the substitutions, so none of them can alter it.
        body = BodyPrefix + body;
    }
    #endregion

    #region Question data

    /// <summary>
    /// Captured once from the game's width and height when the class's static fields are first
    /// initialized.
    /// </summary>
    private static readonly Rectangle Bounds = new Rectangle(0, 0, MainGame.Instance.GetWidth(), MainGame.Instance.GetHeight());

    /// <summary>
    /// MainMenu2 sets this whenever page flags may have changed; RebuildVisible clears it.
    /// </summary>
    public static bool NeedsRebuild = true;
    public static Dictionary<int, string[]> Questions = new Dictionary<int, string[]>();

    /// <summary>
    /// The subset of Questions that may currently be drawn; read it through GetVisibleQuestions,
    /// which rebuilds it when stale or empty.
    /// </summary>
    private static Dictionary<int, string[]> visibleQuestions = new Dictionary<int, string[]>();

    /// <summary>
    /// A value of -1 means not yet computed; GetMaxQuestionId fills it from Questions.
    /// </summary>
    private static int maxQuestionId = -1;
    public static Texture2D PanelTexture = null;
    private static Texture2D dotTexture = null;
    #endregion

    /// <summary>
    /// Graphics assets.
    /// </summary>
    private static SpriteFont bodyFont = null;
    private static SpriteFont titleFont = null;

    private static Vector2 dotSize = Vector2.Zero;
    /// <summary>
    /// 35 seconds. The skip and end shortcuts in HandleInput and the dot ring in Draw are all
    /// fractions of this value.
    /// </summary>
    public static readonly TimeSpan TimeLimit = TimeSpan.FromSeconds(35.0);
    private static readonly string BodyPrefix = StringLookup.Get(-245419993);

    private static readonly Color TitleColor = MainGame.Instance.AlertColor;
    private static readonly Color BodyColor = new Color(0.15f, 0.15f, 0.15f);

    private static readonly TextExtensions.TextOptions titleOptions = new TextExtensions.TextOptions(true, TextAlign.Center, TitleColor, 0);
    private static readonly TextExtensions.TextOptions bodyOptions = new TextExtensions.TextOptions(false, TextAlign.Left, BodyColor, -7);

    /// <summary>
    /// The two most recent trial picks, kept so a new trial pick repeats neither of them.
    /// </summary>
    private static int lastPicked = -1;
    private static int previousPicked = -1;

    #region Public Implementations

    /// <summary>
    /// Yields current questions.
    /// </summary>
    public static Dictionary<int, string[]> GetVisibleQuestions()
    {
        // An empty set is also rebuilt, so a call still fills it when NeedsRebuild was cleared
        // before any questions were loaded.
        if (NeedsRebuild || visibleQuestions.Count < 1)
            RebuildVisible();
        return visibleQuestions;
    }

    /// <summary>
    /// Returns the highest question id.
    /// </summary>
    public static int GetMaxQuestionId()
    {
        // Computed from the keys of Questions and then cached. While Questions is empty the value
        // stays -1 and is recomputed on the next call.
        if (maxQuestionId < 0)
            foreach (KeyValuePair<int, string[]> kvp in Questions)
                if (kvp.Key > maxQuestionId)
                    maxQuestionId = kvp.Key;

        return maxQuestionId;
    }

    /// <summary>
    /// Loads textures and fonts.
    /// </summary>
    public override void LoadContent()
    {
        // Each asset is loaded only while its static field is null, so every screen shares one
        // copy; dotSize is set with the dot texture for centering in Draw.
        if (PanelTexture == null)
            PanelTexture = MainGame.Instance.Content.Load<Texture2D>(StringLookup.Get(-245419566));

        if (bodyFont == null)
            bodyFont = MainGame.Instance.Content.Load<SpriteFont>(StringLookup.Get(-245419578));
        if (titleFont == null)
            titleFont = MainGame.Instance.Content.Load<SpriteFont>(StringLookup.Get(-245419530));

        if (dotTexture == null)
        {
            dotTexture = MainGame.Instance.Content.Load<Texture2D>(StringLookup.Get(-245419545));
            dotSize = new Vector2(dotTexture.Width, dotTexture.Height);
        }

        base.LoadContent();
    }

    /// <summary>
    /// Handles player input. Can shorten the remaining time or end the question.
    /// </summary>
    public override void HandleInput(InputState input)
    {
        // Skips count only during the first 75% of the limit, that is before 26.25 seconds have
        // elapsed.
        TimeSpan elapsed = MainGame.Instance.CurrentTime.TotalGameTime - startTime;

        if (elapsed.TotalSeconds < QuestionScreen.TimeLimit.TotalSeconds * 0.75 && this.skipsLeft > 0)
            if (input.IsButtonPressed(Buttons.A, MainGame.Instance.ActivePlayer) || input.IsKeyPressed(Keys.A))
            {
                // Moving the start back puts the countdown 1.1 seconds further along.
                startTime -= TimeSpan.FromSeconds(1.1);
                --this.skipsLeft;
            }

        // X ends the question only after half the limit (17.5 s) has passed. The start is then set
        // to -30 s, so elapsed time becomes total game time plus 30 s, which exceeds the limit
        // once the game has run 5 s, and Update exits.
        if (input.IsButtonPressed(Buttons.X, MainGame.Instance.ActivePlayer) || input.IsKeyPressed(Keys.X))
        {
            TimeSpan age = MainGame.Instance.CurrentTime.TotalGameTime;
            if (age.TotalSeconds - startTime.TotalSeconds > QuestionScreen.TimeLimit.TotalSeconds * 0.5)
                startTime = TimeSpan.FromSeconds(-30.0);
        }

        base.HandleInput(input);
    }

    /// <summary>
    /// Pops up the question and starts the timer once shown. Exits when the time is up.
    /// </summary>
    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        if (!otherScreenHasFocus && !coveredByOtherScreen)
        {
            // The countdown waits until the transition position is 0.1 or lower and the screen has
            // focus and is uncovered, so it does not run while the panel is still transitioning on
            // or hidden.
            if (!started && GetTransitionPosition() <= 0.1f)
            {
                startTime = gameTime.TotalGameTime;
                started = true;
            }
            else if (started)
            {
                TimeSpan age = gameTime.TotalGameTime - startTime;
                if (age >= QuestionScreen.TimeLimit)
                {
                    // soundPlayed limits the alarm to one play, since Update can reach this branch
                    // again on later frames before the screen is removed.
                    if (!this.soundPlayed)
                        MainGame.Instance.SoundEffects[StringLookup.Get(-245419945)].Play(1f, 0f, 0f);
                    this.soundPlayed = true;

                    ExitScreen();
                }
            }
        }

        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    /// <summary>
    /// Draws contents to screen (exclusively drawn as overlay.)
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
        // Nothing is drawn once the screen is fully transparent.
        if (GetTransitionAlpha() == 0) return;

        Color col = new Color(255, 255, 255, (int)GetTransitionAlpha());
        // Shadow color for the title: black at one-third strength, fading with the transition.
        Color bg = Color.Black * ((1f - GetTransitionPosition()) / 3.0f);

        // Overlay
        base.GetDrawableMenu().DrawFadeOverlay(GetTransitionAlpha() / 3);

        Vector2 position = new Vector2(QuestionScreen.Bounds.Width / 2 - QuestionScreen.PanelTexture.Width / 2, QuestionScreen.Bounds.Height / 2 - QuestionScreen.PanelTexture.Height / 2);
        MainGame.Instance.GetSpriteBatch().Draw(QuestionScreen.PanelTexture, position, col);

        float stopwatch;
        Color tiny;
        int counter;
        float when;
        float direction;
        Vector2 location;
        float pulse;
        Rectangle target, small;
        // reverse stopwatch--the full time until the timer has started
        stopwatch = (float)(QuestionScreen.TimeLimit.TotalSeconds - (startTime == TimeSpan.Zero ? 0 : (gameTime.TotalGameTime - startTime).TotalSeconds));

        // Dots are drawn at half the panel alpha, fading with the transition.
        tiny = col * (0.5f * (1f - GetTransitionPosition()));
        // Dot i is drawn only while its threshold of i × 35 / 17 ≈ 2.06 × i seconds is within the
        // remaining time, so the ring empties as time runs out. With 10 s left, dots 0 to 4 are
        // drawn (4 × 2.06 = 8.24, 5 × 2.06 = 10.29).
        for (counter = 0; counter < 17; counter++)
        {
            when = (float)(counter * (QuestionScreen.TimeLimit.TotalSeconds / 17.0));
            if (when > stopwatch) break;

            // Dots sit evenly on a 200-pixel circle around the screen center, 360/17 degrees
            // apart, starting at angle zero.
            direction = counter * (MathHelper.TwoPi / 17.0f);
            location = new Vector2(QuestionScreen.Bounds.Width / 2, QuestionScreen.Bounds.Height / 2) + 200f * new Vector2((float)Math.Cos(direction), (float)Math.Sin(direction));
            // The scale pulses once per second between 0.87 and 1: at 0 ms the pulse is 0.13
            // (scale 0.87), and at 500 ms it is 0 (scale 1).
            pulse = 0.13f * Math.Abs(gameTime.TotalGameTime.Milliseconds - 500) / 500.0f;

            MainGame.Instance.GetSpriteBatch().Draw(QuestionScreen.dotTexture, location, null, tiny, 0.0f, QuestionScreen.dotSize / 2.0f, 1 - pulse, SpriteEffects.None, 0.0f);
        }

        target = new Rectangle((int)position.X, (int)position.Y, QuestionScreen.PanelTexture.Width, QuestionScreen.PanelTexture.Height);
        // The body area starts 132 pixels below the panel top; both areas are then inset 18 pixels
        // on each side.
        small = new Rectangle(target.X, target.Y + 132, target.Width, target.Height - 132);
        // Rectangles get passed by value, so this is safe

        target.X += 18;
        target.Width -= 36;
        small.X += 18;
        small.Width -= 36;

        // Draw where you'd expect with alpha.
        QuestionScreen.titleOptions.SetColor(bg);

        // The title is first drawn 3 pixels down and right in the shadow color. The offset is then
        // undone and the title is drawn again in the title color on top.
        target.X += 3;
        target.Y += 3; // shadow effect

        TextExtensions.DrawWrappedText(MainGame.Instance.GetSpriteBatch(), QuestionScreen.titleFont, title, target, QuestionScreen.titleOptions);

        QuestionScreen.titleOptions.SetColor(QuestionScreen.TitleColor * (1f - GetTransitionPosition()));

        target.X -= 3;
        target.Y -= 3; // rebuild rectangle                  

        QuestionScreen.bodyOptions.SetColor(QuestionScreen.BodyColor * (1f - GetTransitionPosition()));
        TextExtensions.DrawWrappedText(MainGame.Instance.GetSpriteBatch(), QuestionScreen.titleFont, title, target, QuestionScreen.titleOptions);

        TextExtensions.DrawWrappedText(MainGame.Instance.GetSpriteBatch(), QuestionScreen.bodyFont, body, small, QuestionScreen.bodyOptions);

        base.Draw(gameTime);
    }
    #endregion


    /// <summary>
    /// Loads all questions from the XML file.
    /// </summary>
    public static void LoadQuestionsFromXml()
    {
        // A second load would add duplicate keys, so a non-empty table throws before the file is
        // opened.
        if (Questions.Count > 0)
            throw new Exception(StringLookup.Get(-245419638));

        using XmlReader xr = XmlReader.Create(StringLookup.Get(-245419599));

        // Expects a root element holding one element per question, with two attributes read into
        // id and pr and two child elements read in order as name and text. The loop ends when
        // MoveToContent lands on an element named like the root, which is its end tag.
        xr.ReadStartElement(StringLookup.Get(-245419681));

        while (xr.ReadState != ReadState.EndOfFile)
        {
            xr.MoveToContent();
            if (xr.Name == StringLookup.Get(-245419681))
                break;

            string id = xr[StringLookup.Get(-245419697)],
                pr = xr[StringLookup.Get(-245419708)];

            xr.ReadStartElement(StringLookup.Get(-245419662));

            xr.ReadStartElement(StringLookup.Get(-245419671));
            string name = xr.ReadContentAsString();
            xr.ReadEndElement();

            xr.ReadStartElement(StringLookup.Get(-245419675));
            string para = xr.ReadContentAsString();
            xr.ReadEndElement();

            // Ids must be integers and unique: int.Parse throws otherwise, and Dictionary.Add
            // throws on a repeated id. The stored array holds title, text and pr in that order.
            Questions.Add(int.Parse(id), new string[] { name, para, pr });

            xr.ReadEndElement();
        }
    }

    /// <summary>
    /// Keeps 52 random questions, sorted by name.
    /// </summary>
    private static void ShuffleDeck()
    {
        #region Loading the Deck
        Random r = new Random(5);
        List<KeyValuePair<int, string[]>> shuffle = new List<KeyValuePair<int, string[]>>();
        int cardCount = 0;
        while (cardCount < 52)
        {
            int select = r.Next(GetMaxQuestionId());
            if (!Questions.ContainsKey(select))
                continue;
            shuffle.Add(new KeyValuePair<int, string[]>(select, Questions[select]));

            Questions.Remove(select);
            cardCount++;
        }

        shuffle.Sort(CompareByName);

        Questions.Clear();
        foreach (KeyValuePair<int, string[]> kvp in shuffle)
            Questions.Add(kvp.Key, kvp.Value);
        #endregion
    }

    /// <summary>
    /// Rebuilds the visible questions from the unlocked pages.
    /// </summary>
    private static void RebuildVisible()
    {
        // In trial mode every question is visible regardless of its flag. PageStates still needs a
        // key for each question id, because it is read before the trial check.
        visibleQuestions.Clear();
        foreach (int i in Questions.Keys)
            if (MainMenu2.PageStates[i] || MainGame.IsTrial())
                visibleQuestions.Add(i, Questions[i]);
        NeedsRebuild = false;
    }

    /// <summary>
    /// Picks a random question id.
    /// </summary>
    internal static int PickRandomQuestion()
    {
        int inf = -1;
        string ct = null;

        if (MainGame.IsTrial())
        {
            // A trial pick draws a random label and scans ids 0 to the maximum for a question
            // titled with it, retrying until the match differs from both recent picks. Every id in
            // that range is indexed, so all must be present.
            while (inf < 0 || inf == lastPicked || inf == previousPicked)
            {
                ct = MainGame.Instance.Labels[MainGame.Instance.Random.Next(MainGame.Instance.Labels.Length)];

                for (int i = 0; i <= GetMaxQuestionId(); ++i)
                    if (Questions[i][0] == ct)
                    {
                        inf = i;
                        break;
                    }
            }

            // If the pick is missing from the visible set, the set is rebuilt; the pick is then
            // recorded as the newest of the two recent picks.
            if (!visibleQuestions.ContainsKey(inf)) RebuildVisible();
            previousPicked = lastPicked;
            lastPicked = inf;
        }
        else
        {
            // Draws uniformly from 0 to the maximum id inclusive and retries until the id is
            // visible, so at least one visible question is needed.
            while (!GetVisibleQuestions().ContainsKey(inf = MainGame.Instance.Random.Next(GetMaxQuestionId() + 1)))
                continue;
        }

        return inf;
    }

    /// <summary>
    /// Compares two questions by name.
    /// </summary>
    private static int CompareByName(KeyValuePair<int, string[]> A, KeyValuePair<int, string[]> B)
    {
        return A.Value[0].CompareTo(B.Value[0]);
    }
}
