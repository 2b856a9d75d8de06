/*
 * Builds and runs the main menu and owns the persisted settings: the difficulty mode and a
 * per-question unlock flag in PageStates, both static and shared by every instance. The first
 * construction sets the default mode and unlocks every loaded question. Each construction then
 * tries to read the settings file from isolated storage, and leaving the menu writes it back only
 * when the mode changed or ForceSave is set. A selection is dispatched on the entry's text to mode
 * cycling, page toggling, credits, an ad screen, a friend message, the leaderboard or exit, and
 * most choices end by syncing the active gamer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Media;
using UnalliedAdComponent;

sealed class MainMenu2 : MenuScreen
{
    #region Fields

    /// <summary>
    /// The mode as it stood right after settings were loaded; OnCancel compares against it so
    /// unchanged settings are not rewritten.
    /// </summary>
    private readonly Difficulty initialMode;
    public bool ForceSave;

    private static Difficulty mode;

    /// <summary>
    /// Cached delegate, created on first use and reused for every later guide-watcher thread.
    /// </summary>
    private static ThreadStart guideWatcher;

    /// <summary>
    /// Cached delegate handed to the session monitor by the exit entry; it is created once and
    /// reused.
    /// </summary>
    private static Callback exitCallback;

    /// <summary>
    /// Set to false only around the base selection call while cycling the mode, so
    /// ShouldPlaySelectSound returns false during that call while the mode's own sound is played.
    /// </summary>
    private bool selectionEnabled = true;
    #endregion

    #region Constructor

    public MainMenu2()
        : base("Main")
    {

        #region first run - unlock every page
        // Runs once per process because initialized is static, so later instances keep the mode
        // and PageStates already in memory instead of resetting them.
        if (!initialized)
        {
            initialized = true;

            SetMode(Difficulty.New_Drinkards);
            // Every question id gets a key here. RebuildVisible indexes PageStates for each
            // question id, so questions must be loaded before the first menu is built.
            foreach (int i in QuestionScreen.Questions.Keys)
                PageStates.Add(i, true);
        }
        #endregion

        #region read in the isolated storage items
        // Any failure, such as a missing file on first run or a malformed line, is swallowed. The
        // defaults then remain, along with whatever LoadSettings applied before the error.
        try
        {
            using (IsolatedStorageFile stor = MainGame.GetStorage())
            using (Stream s = stor.OpenFile(SettingsFile, FileMode.Open))
                LoadSettings(s);
        }
        catch { }

        initialMode = GetMode();

        this.BuildMenuItems();
        #endregion
    }
    #endregion

    #region Settings

    /// <summary>
    /// Number of Difficulty values the mode entry cycles through, used as the modulus in
    /// OnSelectEntry.
    /// </summary>
    private static readonly int ModeCount = 3;

    private static readonly string SettingsFile = "lau.iol";
    /// <summary>
    /// Maps a question id to whether that question may be shown; QuestionScreen reads it when
    /// rebuilding its visible set.
    /// </summary>
    public static Dictionary<int, bool> PageStates = new Dictionary<int, bool>();
    private static bool initialized = false;
    #endregion


    /// <summary>
    /// Text of the message composed for friends.
    /// </summary>
    private static readonly string ComposeMessage = "i want thi world to king\n(now, now, now, )";
    public static Difficulty GetMode()
    {
        return mode;
    }

    private static void SetMode(Difficulty value)
    {
        mode = value;
    }
    #region Public Implementations

    /// <summary>
    /// Initialize the main menu.
    /// </summary>
    internal void BuildMenuItems()
    {
        // Clearing first lets this method be called again after a mode change, replacing the
        // entries instead of appending duplicates.
        base.GetEntries().Clear();

        base.GetEntries().Add(new MenuItem(StringLookup.Get(-245420040), StringLookup.Get(-245427965), MenuScreen.EntryFont, 1.02f));

        // The description shows the enum name with underscores turned into spaces, so
        // New_Drinkards reads as New Drinkards.
        base.GetEntries().Add(new MenuItem(StringLookup.Get(-245427566), StringLookup.Get(-245427584) + GetMode().ToString().Replace('_', ' '), MenuScreen.EntryFont, 1.02f));

        if (!MainGame.IsTrial())
        {
            // Forces the visible set to be recomputed from the current PageStates, so the counts
            // below include toggles made since the last build. With 52 questions of which 40 are
            // unlocked, the description carries 40 and 12.
            QuestionScreen.NeedsRebuild = true;

            base.GetEntries().Add(new MenuItem(StringLookup.Get(-245427639), StringLookup.Get(-245427586) + QuestionScreen.GetVisibleQuestions().Count + StringLookup.Get(-245427711) + (QuestionScreen.Questions.Count - QuestionScreen.GetVisibleQuestions().Count) + StringLookup.Get(-245427663), MenuScreen.EntryFont, 1.02f));
        }
        else
            base.GetEntries().Add(new MenuItem(StringLookup.Get(-245427639), StringLookup.Get(-245427679), MenuScreen.EntryFont, 1.02f));

        // Trial builds get one extra entry, placed after the pages entry and before the message
        // entry.
        if (MainGame.IsTrial())
        {
            base.GetEntries().Add(new MenuItem(StringLookup.Get(-245418802), StringLookup.Get(-245423250), MenuScreen.EntryFont, 0.95f));
        }

        base.GetEntries().Add(new MenuItem(StringLookup.Get(-245427201), StringLookup.Get(-245427229), MenuScreen.EntryFont, 1.02f));

        base.GetEntries().Add(new MenuItem(StringLookup.Get(-245427381), StringLookup.Get(-245427335), MenuScreen.EntryFont, 1.02f));

        base.GetEntries().Add(new MenuItem(StringLookup.Get(-245424957), StringLookup.Get(-245424898), MenuScreen.EntryFont, 1.02f));
    }

    protected override void OnCancel()
    {
        // The base handling runs before any write. FileMode.Create replaces the file's previous
        // contents entirely.
        base.OnCancel();

        if (initialMode != GetMode() || this.ForceSave)
        {
            using (IsolatedStorageFile store = MainGame.GetStorage())
            using (Stream s = store.OpenFile(SettingsFile, FileMode.Create))
                SaveSettings(s);
        }
    }

    private void LoadSettings(Stream s)
    {
        StreamReader sr = new StreamReader(s);
        string line;
        Dictionary<string, string> sl = new Dictionary<string, string>();

        // Each non-empty line is split at its first colon into key and value, and lines without a
        // colon are ignored. A repeated key makes Dictionary.Add throw, which the constructor's
        // catch absorbs before any setting is applied.
        while ((line = sr.ReadLine()) != null)
        {
            if (line.Length < 1)
                continue;
            int split = line.IndexOf(':');
            if (split >= 0)
                sl.Add(line.Substring(0, split), line.Substring(split + 1));
        }

        if (sl.ContainsKey(StringLookup.Get(-245425023)))
        {
            // The stored value is the integer of the Difficulty enum; a non-numeric value throws
            // here, and the constructor absorbs that too.
            SetMode((Difficulty)int.Parse(sl[StringLookup.Get(-245425023)]));
            GetMode();
        }

        // Only ids of currently loaded questions are read back. Saved lines for other ids are
        // ignored, and ids with no saved line keep their current flag.
        foreach (int i in QuestionScreen.Questions.Keys)
            if (sl.ContainsKey(StringLookup.Get(-245424974) + i))
                PageStates[i] = sl[StringLookup.Get(-245424974) + i] == StringLookup.Get(-245418054);

        sr.Close();
    }

    private void SaveSettings(Stream s)
    {
        StreamWriter sw = new StreamWriter(s);
        // Writes one line holding the mode's integer value, then one line per PageStates key with
        // the flag encoded in its suffix.
        sw.WriteLine(StringLookup.Get(-245424982) + (int)GetMode());
        foreach (int i in PageStates.Keys)
            sw.WriteLine(StringLookup.Get(-245424974) + i + (PageStates[i] ? StringLookup.Get(-245425059) : StringLookup.Get(-245424988)));
        // Closing the writer flushes the buffered text to the stream before the caller's using
        // block disposes the storage.
        sw.Close();
    }

    /// <summary>
    /// Update the menu/Handle input.
    /// </summary>
    public override void HandleInput(InputState i)
    {
        // The active player is chosen only while this screen is active. Unlike LevelMenu2, no sync
        // happens here; OnSelectEntry syncs after a choice.
        if (ScreenState() == GameState.Active)
        {
            int selIndex = -1;
            // Pads are scanned from PlayerIndex.One to Four, so if two press select together the
            // lower index wins.
            for (int j = 0; j < 4; ++j)
                if (i.IsSelectPressed((PlayerIndex)j))
                {
                    selIndex = j;
                    break;
                }
            if (selIndex >= 0)
                MainGame.Instance.ActivePlayer = (PlayerIndex)selIndex;
        }

        base.HandleInput(i);
    }

    protected override void OnSelectEntry(int index)
    {
        MenuItem msw = (MenuItem)base.GetEntries()[index];
        if (msw.GetText() == StringLookup.Get(-245427566))
        {
            MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0f, 0f);
            // selectionEnabled is false only for the duration of the base call, so
            // ShouldPlaySelectSound returns false there while the sound above plays.
            this.selectionEnabled = false;
            base.OnSelectEntry(index);
            this.selectionEnabled = true;

            // Cycles through ModeCount values; for example, mode 2 becomes (2 + 1) % 3 = 0.
            // Rebuilding the menu makes the mode entry's description show the new name.
            SetMode((Difficulty)(((int)GetMode() + 1) % ModeCount));
            BuildMenuItems();

            // Clearing MusicStarted, and stopping the media player when the game controls it, lets
            // the music start again; media player errors are ignored.
            MainGame.Instance.MusicStarted = false;

            try
            {
                if (MediaPlayer.GameHasControl)
                    MediaPlayer.Stop();
            }
            catch { }
        }
        else
            base.OnSelectEntry(index);

        if (msw.GetText() == StringLookup.Get(-245427639))
        {
            // Trial builds show an error that quotes the total question count instead of opening
            // the toggle menu.
            if (MainGame.IsTrial())
                base.GetDrawableMenu().AddComponent(new ErrorState(StringLookup.Get(-245420566), StringLookup.Get(-245425078) + QuestionScreen.Questions.Count + StringLookup.Get(-245424676), StringLookup.Get(-245420602)));
            else
                base.GetDrawableMenu().AddComponent(new ToggleMenu(this));
        }
        else if (msw.GetText() == StringLookup.Get(-245418802))
            base.GetDrawableMenu().AddComponent(new CreditsScreen());

        #region UnalliedAD
        else if (msw.GetText() == StringLookup.Get(-245427381))
        {
            // Five ads are built from rows 0, 5, 1, 3 and 4 of UnAd.Ads, each row supplying four
            // constructor arguments; only the second ad gets its own box aspect.
            UnAd[] unAds = new UnAd[5];
            ContentManager content = base.GetDrawableMenu().Game.Content;

            unAds[0] = new UnAd(content, UnAd.Ads[0][0], UnAd.Ads[0][1], UnAd.Ads[0][2], UnAd.Ads[0][3]);
            (unAds[1] = new UnAd(content, UnAd.Ads[5][0], UnAd.Ads[5][1], UnAd.Ads[5][2], UnAd.Ads[5][3])).BoxAspect = .925f;
            unAds[2] = new UnAd(content, UnAd.Ads[1][0], UnAd.Ads[1][1], UnAd.Ads[1][2], UnAd.Ads[1][3]);

            unAds[3] = new UnAd(content, UnAd.Ads[3][0], UnAd.Ads[3][1], UnAd.Ads[3][2], UnAd.Ads[3][3]);

            unAds[4] = new UnAd(content, UnAd.Ads[4][0], UnAd.Ads[4][1], UnAd.Ads[4][2], UnAd.Ads[4][3]);

            // The ad component is styled field by field, and ApplyColors is called after every
            // style value is set, before the component is wrapped in an ActiveScreen and shown.
            UnAdComp ende = new UnAdComp(base.GetDrawableMenu().Game, null, unAds, base.GetDrawableMenu().Game.Content.Load<SpriteFont>(@"SpriteFonts\LucidaSans_12"), MainGame.Instance.Logo);
            ende.Background = new Color(232, 248, 255);
            ende.ButtonTop = new Color(210, 241, 255);
            ende.ButtonBottom = new Color(105, 218, 60);
            ende.ButtonBorder = Color.Lerp(Color.White, Color.Blue, 0.85f);
            ende.ButtonBorderWidth = 2;
            ende.ShortOptions.AddedLineSpacing = -4;
            ende.LongOptions.AddedLineSpacing = -3;
            ende.ButtonSpacing = 6;
            ende.ApplyColors();

            base.GetDrawableMenu().AddComponent(new ActiveScreen(ende));
        }
        else if (msw.GetText() == StringLookup.Get(-245427201))
        {
            // Only a signed-in active player can send the message; that player's online friends
            // become the recipients of the guide's compose dialog.
            if (Gamer.SignedInGamers[MainGame.Instance.ActivePlayer] != null)
            {
                try
                {
                    List<FriendGamer> recip = MainGame.GetOnlineFriends(Gamer.SignedInGamers[MainGame.Instance.ActivePlayer]);
                    Gamer[] recip_ = new Gamer[recip.Count];
                    for (int i = 0; i < recip_.Length; ++i)
                        recip_[i] = recip[i];

                    Guide.ShowComposeMessage(MainGame.Instance.ActivePlayer, ComposeMessage, recip_);

                    // After a short pause a background thread watches the guide. Returning here
                    // skips both the error below and the gamer sync at the end of the method.
                    Thread.Sleep(10);
                    if (guideWatcher == null)
                        guideWatcher = new ThreadStart(MainMenu2.WaitForGuide);
                    new Thread(guideWatcher).Start();
                    return;
                }
                catch (Exception)
                {
                }
            }

            // Reached when no gamer is signed in or opening the compose dialog threw; the error is
            // shown only if the guide is not already on screen.
            if (!Guide.IsVisible)
                base.GetDrawableMenu().AddComponent(new ErrorState(StringLookup.Get(-245420904), StringLookup.Get(-245424742), StringLookup.Get(-245420602)));
        }
        else if (msw.GetText() == StringLookup.Get(-245420040))
        {
            // The leaderboard needs a signed-in active player whose Tag is set; trial builds and
            // players without one get an error screen instead.
            SignedInGamer active = Gamer.SignedInGamers[MainGame.Instance.ActivePlayer];

            if (MainGame.IsTrial())
                base.GetDrawableMenu().AddComponent(new ErrorState(StringLookup.Get(-245420566), StringLookup.Get(-245424800) + QuestionScreen.Questions.Count + StringLookup.Get(-245424676), StringLookup.Get(-245420602)));
            else if (active != null && active.Tag != null)
                base.GetDrawableMenu().AddComponent(new LeaderboardScreen(MainGame.Instance.ActivePlayer));
            else
                base.GetDrawableMenu().AddComponent(new ErrorState(StringLookup.Get(-245420904), StringLookup.Get(-245424497), StringLookup.Get(-245420602)));
        }
        else if (msw.GetText() == StringLookup.Get(-245424957))
        {
            // Exit is not immediate: ExitGame runs only when the session monitor invokes the
            // registered callback. Any failure to reach the monitor is ignored, and the game keeps
            // running.
            Haptics.Pulse(MainGame.Instance.ActivePlayer);

            try
            {
                Session session = MainGame.Instance.GetTracker().GetMonitor();
                if (exitCallback == null)
                    exitCallback = new Callback(ExitGame);
                session.Register(exitCallback, true);
            }
            catch { }
        }
        #endregion

        if (msw.GetText() == StringLookup.Get(-245424520))
            NoOp.DoNothing();

        // Every choice except exit and a successfully opened message syncs a signed-in player
        // whose Tag is set, including choices that opened an error. The flag passed is true only
        // for the leaderboard entry.
        if (msw.GetText() != StringLookup.Get(-245424957) && Gamer.SignedInGamers[MainGame.Instance.ActivePlayer] != null && Gamer.SignedInGamers[MainGame.Instance.ActivePlayer].Tag != null)
            MainGame.SyncActiveGamer(StringLookup.Get(-245420040).Equals(msw.GetText()));

    }

    protected override bool ShouldPlaySelectSound() { return this.selectionEnabled; }

    internal static void ShowMainMenu()
    {
        // Constructing runs the first-run setup and loads settings into the shared static state;
        // the instance itself is not kept.
        new MainMenu2();
    }

    #endregion

    #region Background work

    private static void WaitForGuide()
    {
        // Polls Guide.IsVisible in a tight loop on the background thread. If the guide closes
        // within 4.75 seconds the thread simply ends; otherwise it queues the tracker's first-time
        // greetings once, ignoring any error, and stops.
        DateTime start = DateTime.Now;
        while (Guide.IsVisible)
            if ((DateTime.Now - start) > TimeSpan.FromSeconds(4.75))
            {
                try
                {
                    MainGame.Instance.GetTracker().QueueFirstTimeGreetings();
                }
                catch (Exception) { }
                break;
            }
    }

    private static void ExitGame() { MainGame.Instance.Exit(); }
    #endregion
}
