using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using UnalliedAdComponent;

/// <summary>
/// The options menu (MainMenu2), opened from the main menu's last entry, and the deck editor behind it.
/// </summary>
public class OptionsMenuTests
{

    static bool OnTop<T>() where T : GameScreen => TheGame.Screens.Last() is T s && s.ScreenState() == GameState.Active;

    static MainMenu2 Options()
    {
        TheGame.MainMenu();
        TheGame.Frames(2);
        TheGame.Choose(TheGame.MainMenu(), -245423356);
        Assert.True(TheGame.Until(() => OnTop<MainMenu2>(), 5));
        return TheGame.Top<MainMenu2>();
    }

    static string Dialog() => TheGame.Until(() => OnTop<ErrorState>(), 5) ? GameThread.Run(() => TheGame.Top<ErrorState>().Description) : null;

    [Fact]
    public void MusicEntryCyclesTheModesAndTheGamePlaysEachModesSong()
    {
        MainMenu2 menu = Options();
        for (int i = 0; i < 3; i++)
        {
            Difficulty before = MainMenu2.GetMode();
            TheGame.Choose(menu, -245427566);
            Difficulty mode = MainMenu2.GetMode();
            Assert.Equal((Difficulty)(((int)before + 1) % 3), mode);
            Assert.EndsWith(mode.ToString().Replace('_', ' '), GameThread.Run(() => ((MenuItem)menu.GetSelectedEntry()).Text()));
            TheGame.Frames(3);
            GameThread.Run(() =>
            {
                if (mode == Difficulty.None)
                    Assert.NotEqual(MediaState.Playing, MediaPlayer.State);
                else
                {
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                    Assert.Same(TheGame.Game.Songs[StringLookup.Get(mode == Difficulty.Drinkards_Theme ? -245416353 : -245416384)], MediaPlayer.Queue.ActiveSong);
                }
            });
        }
    }

    [Fact]
    public void TrialEntriesShowTheGamesDialogsAndCreditsAreListed()
    {
        int count = QuestionScreen.Questions.Count;
        TheGame.Choose(Options(), -245420040);
        Assert.Equal(StringLookup.Get(-245424800) + count + StringLookup.Get(-245424676), Dialog());
        TheGame.Choose(Options(), -245427639);
        Assert.Equal(StringLookup.Get(-245425078) + count + StringLookup.Get(-245424676), Dialog());
        TheGame.Choose(Options(), -245418802);
        Assert.True(TheGame.Until(() => OnTop<CreditsScreen>(), 5));
        // Tell friends: the profile is signed in, the Guide refuses to compose, so the game's own dialog shows.
        Assert.NotNull(GameThread.Run(() => Gamer.SignedInGamers[TheGame.Game.ActivePlayer]));
        TheGame.Choose(Options(), -245427201);
        Assert.Equal(StringLookup.Get(-245424742), Dialog());
    }

    [Fact]
    public void OtherGamesOpensTheAdBrowserInsideTheGameQueuesTheRibbonAndEscapeReturns()
    {
        MainMenu2 menu = Options();
        ProgressRecord record = GameThread.Run(() => Gamer.SignedInGamers[PlayerIndex.One].Tag as ProgressRecord);
        Assert.NotNull(record);
        record.HasRibbon = false;
        TheGame.Choose(menu, -245427381);
        Assert.True(TheGame.Until(() => OnTop<ActiveScreen>(), 5));
        Assert.Contains(menu, TheGame.Screens);
        Assert.True(TheGame.Until(() => record.HasRibbon, 7));
        TheGame.Press(Keys.Escape);
        Assert.True(TheGame.Until(() => OnTop<MainMenu2>() && TheGame.Top<ActiveScreen>() == null, 5));
    }

    /// <summary>
    /// Draws the text with the ad browser's text box onto white and returns the rows that got ink.
    /// </summary>
    static int[] InkRows(SpriteFont font, string text, TextBox.TextBoxOptions options) => GameThread.Run(() =>
    {
        GraphicsDevice device = TheGame.Game.GraphicsDevice;
        using RenderTarget2D target = new RenderTarget2D(device, 300, 200);
        device.SetRenderTarget(target);
        device.Clear(Color.White);
        using SpriteBatch batch = new SpriteBatch(device);
        batch.Begin();
        batch.DrawTextBox(font, text, new Rectangle(0, 0, 300, 200), options);
        batch.End();
        device.SetRenderTarget(null);
        Color[] pixels = new Color[300 * 200];
        target.GetData(pixels);
        return Enumerable.Range(0, 200).Where(y => Enumerable.Range(0, 300).Any(x => pixels[y * 300 + x].R < 128)).ToArray();
    });

    [Fact]
    public void AdTextBoxDrawsAtItsScaleAndSpacesLinesByTheScaledHeight()
    {
        SpriteFont font = GameThread.Run(() => TheGame.Game.Content.Load<SpriteFont>(@"SpriteFonts\LucidaSans_12"));
        // Options built with the four values draw at full size.
        Assert.NotEmpty(InkRows(font, "A", new TextBox.TextBoxOptions(false, TextAlignments.Left, Color.Black, 0)));

        // At double size the second line starts one scaled line height below the first.
        TextBox.TextBoxOptions twice = new TextBox.TextBoxOptions { Scale = 2 };
        int[] single = InkRows(font, "A", twice), two = InkRows(font, "A\nA", twice);
        float advance = (two.Last() - two.First()) - (single.Last() - single.First());
        Assert.InRange(advance, font.MeasureString("A").Y * 2 - 1, font.MeasureString("A").Y * 2 + 1);
    }

    [Fact]
    public void LeavingAfterAModeChangeWritesTheOptionsFile()
    {
        using (IsolatedStorageFile store = MainGame.GetStorage())
            if (store.FileExists("lau.iol"))
                store.DeleteFile("lau.iol");
        MainMenu2 menu = Options();
        TheGame.Choose(menu, -245427566);
        TheGame.Press(Keys.Escape);
        Assert.True(TheGame.Until(() => TheGame.Top<MainMenu2>() == null, 5));
        using (IsolatedStorageFile store = MainGame.GetStorage())
        using (StreamReader reader = new StreamReader(store.OpenFile("lau.iol", FileMode.Open)))
            Assert.Equal(StringLookup.Get(-245424982) + (int)MainMenu2.GetMode(), reader.ReadLine());
    }

    [Fact]
    public void ExitSendsTheScoresAndThenEndsTheGame()
    {
        MainMenu2 menu = Options();
        Session session = TheGame.Game.GetTracker().GetMonitor();
        bool exited = false, stillSyncing = true, stillEnabled = true;
        // The test's game is kept: its exit is cancelled once it is seen.
        EventHandler<ExitingEventArgs> exiting = (s, e) => { exited = true; stillSyncing = session.IsSyncing(); stillEnabled = session.Enabled; e.Cancel = true; };
        GameThread.Run(() => { session.Enabled = true; TheGame.Game.Exiting += exiting; });
        try
        {
            TheGame.Choose(menu, -245424957);
            Assert.True(TheGame.Until(() => exited, 5));
            // The game ended from the sync's callback: the sync was done, and it had stopped the session.
            Assert.False(stillSyncing);
            Assert.False(stillEnabled);
        }
        finally
        {
            GameThread.Run(() => TheGame.Game.Exiting -= exiting);
        }
    }

    [Fact]
    public void PaidDeckEditorPagesTogglesCategoriesAndKeepsAtLeastOneCard()
    {
        int[] keys = QuestionScreen.Questions.Keys.ToArray();
        string activity = StringLookup.Get(-245418054);
        TheGame.Paid(true);
        try
        {
            MainMenu2 options = Options();
            Assert.All(keys, k => Assert.True(MainMenu2.PageStates[k]));
            TheGame.Choose(options, -245427639);
            Assert.True(TheGame.Until(() => OnTop<ToggleMenu>(), 5));
            ToggleMenu deck = TheGame.Top<ToggleMenu>();
            Func<int, bool> on = k => GameThread.Run(() => deck.GetEnabled(k));

            // Right turns to the second page of 12, where Enter toggles the 13th card.
            TheGame.Press(Keys.Right);
            TheGame.Press(Keys.Enter);
            Assert.False(on(keys[12]));
            Assert.True(on(keys[0]));

            // X: the category screen. The first entry counts all cards: partly off reads as off, so it switches all on, then all off.
            TheGame.Press(Keys.X);
            Assert.True(TheGame.Until(() => OnTop<ReturnScreen>(), 5));
            TheGame.Press(Keys.Enter);
            Assert.All(keys, k => Assert.True(on(k)));
            TheGame.Press(Keys.Enter);
            Assert.All(keys, k => Assert.False(on(k)));
            // The second entry switches exactly the cards of its category.
            TheGame.Press(Keys.Down);
            TheGame.Press(Keys.Enter);
            Assert.All(keys, k => Assert.Equal(QuestionScreen.Questions[k][2] == activity, on(k)));
            Assert.Contains(keys, k => !on(k));
            TheGame.Press(Keys.Enter);
            Assert.All(keys, k => Assert.False(on(k)));

            // With no card on, leaving shows a message and the deck editor stays.
            TheGame.Press(Keys.Escape);
            Assert.True(TheGame.Until(() => OnTop<ToggleMenu>(), 5));
            TheGame.Press(Keys.Escape);
            Assert.True(TheGame.Until(() => OnTop<MessagePanel>(), 5));
            Assert.False(deck.IsExiting());
            TheGame.Press(Keys.Enter);
            Assert.True(TheGame.Until(() => OnTop<ToggleMenu>(), 5));

            // All on again, one card off, then leaving stores the change and marks the options for saving.
            TheGame.Press(Keys.X);
            Assert.True(TheGame.Until(() => OnTop<ReturnScreen>(), 5));
            TheGame.Press(Keys.Enter);
            TheGame.Press(Keys.Escape);
            Assert.True(TheGame.Until(() => OnTop<ToggleMenu>(), 5));
            TheGame.Press(Keys.Left);
            TheGame.Press(Keys.Enter);
            Assert.False(on(keys[0]));
            Assert.True(on(keys[12]));
            TheGame.Press(Keys.Escape);
            Assert.True(TheGame.Until(() => OnTop<MainMenu2>(), 5));
            Assert.False(MainMenu2.PageStates[keys[0]]);
            Assert.True(MainMenu2.PageStates[keys[12]]);
            Assert.True(options.ForceSave);
        }
        finally
        {
            foreach (int k in keys)
                MainMenu2.PageStates[k] = true;
            TheGame.Paid(false);
        }
    }
}
