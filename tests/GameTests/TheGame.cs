using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// The one MainGame of the test run, started as Launcher starts it, in the directory the game
/// runs from, with its window taken as the active one.
/// </summary>
public static class TheGame
{
    static MainGame game;

    public static MainGame Game
    {
        get
        {
            if (game == null)
            {
                Environment.CurrentDirectory = AppContext.BaseDirectory;
                game = GameThread.Run(() => new MainGame());
                GameThread.Frames(game, 1);
                object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
                platform.GetType().GetProperty("IsActive").SetValue(platform, true);
            }
            return game;
        }
    }

    /// <summary>
    /// Sets the Guide stand-in to paid (or back to trial): done by test code alone.
    /// </summary>
    public static void Paid(bool paid)
    {
        typeof(Microsoft.Xna.Framework.GamerServices.Guide).GetProperty("IsTrialMode").SetValue(null, !paid);
    }

    public static ComponentHost Host => Game.Components.OfType<ComponentHost>().Single();

    public static GameScreen[] Screens => GameThread.Run(() => Host.GetComponents());

    public static T Top<T>() where T : GameScreen => Screens.OfType<T>().LastOrDefault();

    /// <summary>
    /// The text of the menu's selected entry.
    /// </summary>
    internal static string Selected(RenderContext menu) => GameThread.Run(() => menu.GetSelectedEntry().GetText());

    /// <summary>
    /// Presses Down until the menu's entry with the given text is selected.
    /// </summary>
    internal static void Select(RenderContext menu, string text)
    {
        for (int i = 0; i < 20 && Selected(menu) != text; i++)
            Press(Keys.Down);
        Xunit.Assert.Equal(text, Selected(menu));
    }

    /// <summary>
    /// Moves down the menu to the entry with the given text key and presses Enter on it.
    /// </summary>
    internal static void Choose(RenderContext menu, int key)
    {
        Select(menu, StringLookup.Get(key));
        Press(Keys.Enter);
    }

    /// <summary>
    /// Whether the newest screen of this type has finished coming on.
    /// </summary>
    public static bool Active<T>() where T : GameScreen => Top<T>()?.ScreenState() == GameState.Active;

    public static void Frames(int count) { GameThread.Frames(Game, count); }

    public static void Press(Keys key) { GameThread.Press(Game, key); }

    /// <summary>
    /// Runs frames until the condition holds, at most the given seconds of game time.
    /// </summary>
    public static bool Until(Func<bool> condition, double seconds = 20)
    {
        MainGame g = Game;
        return GameThread.Run(() =>
        {
            for (int frame = 0; !condition(); frame++)
            {
                if (frame > seconds * 60) return false;
                g.RunOneFrame();
            }
            return true;
        });
    }

    /// <summary>
    /// Whether start-up went from the opening through the title screen, where Enter opened the main menu.
    /// </summary>
    public static bool StartedThroughTitle;

    /// <summary>
    /// Starts the game if need be and brings it to a new main menu with nothing above it.
    /// </summary>
    internal static MatchScreen MainMenu()
    {
        MainGame g = Game;
        if (Screens.Length == 0 || Screens.Any(s => s is TitleScreen))
        {
            bool title = Until(() => Screens.Any(s => s is TitleScreen && s.ScreenState() == GameState.Active)) && g.GetState() == GameState2.GameMenu;
            Press(Keys.Enter);
            StartedThroughTitle = title && Until(() => Top<MatchScreen>() != null) && g.GetState() == GameState2.MainMenu;
        }
        // A new menu each time, with its first entry selected.
        foreach (GameScreen s in Screens)
            GameThread.Run(() => Host.RemoveComponent(s));
        GameThread.Run(() => Host.AddComponent(new MatchScreen()));
        Until(() => Top<MatchScreen>().ScreenState() == GameState.Active);
        // In trial the menu opens help over itself on its first update.
        foreach (GameScreen s in Screens.Where(s => !(s is MatchScreen)))
            GameThread.Run(() => Host.RemoveComponent(s));
        return Top<MatchScreen>();
    }
}
