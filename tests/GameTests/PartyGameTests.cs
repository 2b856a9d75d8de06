/*
 * Tests the party game's round flow, its results, its scoring and two minigames. Some tests drive
 * the running game as a player would: they use TheGame's menus and GameThread key presses, then
 * wait on the screen stack that every test shares. Others build screens directly on the game
 * thread, step them frame by frame with Play, and read private fields through reflection. Tests
 * that touch the game call TheGame.MainMenu first, so they begin from the main menu on the single
 * game host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

public class PartyGameTests
{
    /// <summary>
    /// A round screen whose results can be asked for with scores of the test's choosing.
    /// </summary>
    class ResultsRound : RoundScreen
    {
        /// <summary>
        /// Takes the player count from the length of the score array and puts the round straight
        /// into its results step. The closing screen becomes the active child, and the theory below
        /// shows that closing it with Enter brings up the results panel.
        /// </summary>
        public ResultsRound(int[] scores, GameScreen closing) : base(scores.Length, 1, 0, true, true)
        {
            SetRoundScores(scores);
            SetStep(RoundStep.Results);
            ActiveChild = closing;
        }

        /// <summary>
        /// Exposes ScoreRank through this subclass so the tier theory can call it.
        /// </summary>
        public static string Rank(int score) { return ScoreRank(score); }
    }

    /// <summary>
    /// Adds a two-player round straight to the host, skipping the menus, once TheGame.MainMenu has
    /// brought the game back to the main menu.
    /// </summary>
    static RoundScreen StartRound()
    {
        TheGame.MainMenu();
        RoundScreen round = GameThread.Run(() => new RoundScreen(2, 1, 0, true, true));
        GameThread.Run(() => TheGame.Host.AddComponent(round));
        return round;
    }

    static GameScreen Top() { return TheGame.Screens.Last(); }

    static bool TopIsActive() { return GameThread.Run(() => Top().ScreenState() == GameState.Active); }

    [Fact]
    public void TwoPlayersOneRoundReachTheResultsAndThenTheMainMenu()
    {
        RoundScreen round = StartRound();
        List<Type> seen = new List<Type>();
        OptionsPanel results = null;

        // Runs at most 300 steps, each handling whichever screen is on top, until the round has
        // left the stack.
        for (int step = 0; step < 300 && TheGame.Screens.Contains(round); step++)
        {
            // If nothing becomes active within the wait, the step is used up and the loop checks
            // again.
            if (!TheGame.Until(() => !TheGame.Screens.Contains(round) || TopIsActive(), 5))
                continue;
            GameScreen top = Top();
            if (top == round)
            {
                TheGame.Frames(1);
                continue;
            }
            seen.Add(top.GetType());
            if (top is QuestionScreen card)
            {
                // The card timer test shows that only fourteen count presses are counted. After
                // them, X is pressed on every poll until the card accepts it, since a card ends
                // only after half its time has gone.
                for (int i = 0; i < 14; i++)
                    TheGame.Press(Keys.A);
                TheGame.Until(() => { if (!card.IsExiting()) TheGame.Press(Keys.X); return card.IsExiting(); }, 10);
            }
            else if (top is CountdownScreen countdown)
            {
                TheGame.Until(() => countdown.IsReady(), 5);
                TheGame.Press(Keys.F1);
            }
            else if (top is GameplayScreen walk)
            {
                TheGame.Until(() => walk.IsPlaying(), 5);
                TheGame.Press(Keys.F1);
            }
            else
            {
                // Any other top screen, including the score notices and the results panel, is
                // closed with Enter. The results panel is kept so its title can be checked.
                if (top is OptionsPanel panel)
                    results = panel;
                TheGame.Press(Keys.Enter);
            }
            // Waiting for the handled screen to leave keeps the next step from handling it a
            // second time.
            TheGame.Until(() => !TheGame.Screens.Contains(top), 5);
        }

        Assert.False(TheGame.Screens.Contains(round));
        Assert.IsType<MatchScreen>(Top());
        // Each player: a card and the line walk; then the bonus round: the countdown
        Assert.Equal(2, seen.Count(t => t == typeof(QuestionScreen)));
        Assert.Equal(2, seen.Count(t => t == typeof(GameplayScreen)));
        Assert.Equal(2, seen.Count(t => t == typeof(CountdownScreen)));
        Assert.Equal(4, seen.Count(t => t == typeof(ScoreNotice)));
        Assert.NotNull(results);
        // F1 gave both the same full scores: a tie, both listed as first
        int[] scores = round.RoundScores();
        Assert.True(scores[0] > 0);
        Assert.Equal(scores[0], scores[1]);
        // The expected title joins players 1 and 2 with the same looked-up pieces that the results
        // theory uses.
        Assert.Equal(StringLookup.Get(-245422406) + 1 + StringLookup.Get(-245422504) + 2 + StringLookup.Get(-245422506), TitleOf(results));
        Assert.Equal(2, results.Options.Length);
    }

    [Fact]
    public void PlayerCountAndRoundEntryChosenInTheMenusStartThatRound()
    {
        TheGame.MainMenu();
        TheGame.Press(Keys.Enter);                   // the first entry: play
        Assert.True(TheGame.Until(() => TheGame.Active<MainMenu>(), 5));
        MainMenu players = TheGame.Top<MainMenu>();
        // The count is kept between menus: Left down to 1, then it wraps to 30 and back.
        for (int i = 0; i < 30 && TheGame.Selected(players) != "1"; i++)
            TheGame.Press(Keys.Left);
        // From 1, Left wraps round to 30. Right from 30 wraps back to 1, and two more presses of
        // Right give 3.
        TheGame.Press(Keys.Left);
        Assert.Equal("30", TheGame.Selected(players));
        TheGame.Press(Keys.Right);
        Assert.Equal("1", TheGame.Selected(players));
        TheGame.Press(Keys.Right);
        TheGame.Press(Keys.Right);
        Assert.Equal("3", TheGame.Selected(players));

        TheGame.Press(Keys.Enter);
        Assert.True(TheGame.Until(() => TheGame.Active<LevelSelectScreen>(), 5));
        LevelSelectScreen rounds = TheGame.Top<LevelSelectScreen>();
        Assert.Equal(3, rounds.level);
        TheGame.Press(Keys.Down);
        TheGame.Press(Keys.Enter);

        Assert.True(TheGame.Until(() => TheGame.Top<RoundScreen>() != null, 5));
        RoundScreen round = TheGame.Top<RoundScreen>();
        Assert.Equal(3, round.RoundScores().Length);
        // Down then Enter picks the second round entry. Three players fall in the smallest tier,
        // so the round takes the second small-tier limit as its round count.
        Assert.Equal(CountdownScreen.SmallTierLimits[1], typeof(RoundScreen).GetField("TotalRounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(round));
        Assert.DoesNotContain(players, TheGame.Screens);
        Assert.True(TheGame.Until(() => !TheGame.Screens.Contains(rounds), 5));
    }

    /// <summary>
    /// Each row gives the scores and the 1-based players expected in first place, and the lowest
    /// score wins. In the first row, 50 makes player 4 first; in the second row, the two 50s list
    /// players 2 and 3.
    /// </summary>
    [Theory]
    [InlineData(new[] { 300, 100, 300, 50 }, new[] { 4 })]
    [InlineData(new[] { 100, 50, 50 }, new[] { 2, 3 })]
    [InlineData(new[] { 0, 0 }, new[] { 1, 2 })]
    [InlineData(new[] { 7 }, new[] { 1 })]
    public void ResultsNameTheLowestScoresAndTheirTies(int[] scores, int[] first)
    {
        TheGame.MainMenu();
        // The ErrorState becomes the round's active child. The round is added first, so the child
        // ends up on top and receives the Enter.
        ErrorState closing = GameThread.Run(() => new ErrorState("t", "m", null));
        ResultsRound round = GameThread.Run(() => new ResultsRound(scores, closing));
        GameThread.Run(() => TheGame.Host.AddComponent(round));
        GameThread.Run(() => TheGame.Host.AddComponent(closing));
        TheGame.Until(() => closing.ScreenState() == GameState.Active, 5);
        TheGame.Press(Keys.Enter);

        Assert.True(TheGame.Until(() => TheGame.Top<OptionsPanel>() != null, 5));
        OptionsPanel panel = TheGame.Top<OptionsPanel>();
        // string.Join puts the looked-up separator between the player numbers, for example between
        // 2 and 3, and the opening and closing pieces go around them.
        string title = StringLookup.Get(-245422406) + string.Join(StringLookup.Get(-245422504), first) + StringLookup.Get(-245422506);
        Assert.Equal(title, TitleOf(panel));
        Assert.Equal(scores.Length, panel.Options.Length);
    }

    [Theory]
    [InlineData(0, -245422543)]
    [InlineData(1, -245422113)]
    [InlineData(500, -245422142)]
    [InlineData(7999, -245424001)]
    [InlineData(8000, -245424030)]
    public void ScoreRankTiers(int score, int name)
    {
        Assert.Equal(StringLookup.Get(name), ResultsRound.Rank(score));
    }

    /// <summary>
    /// Worked with a base of 400. Six players past the last limit of 20 get 1x, so 400. Seven
    /// players in 3 rounds hit the first doubled limit, 4x times 2, so 3200. Fifteen in 5 rounds
    /// get 3x times 2, so 2400. Sixteen in 4 rounds hit the last tripled limit, 1x times 3, so
    /// 1200.
    /// </summary>
    [Theory]
    [InlineData(6, 21, 400)]   // up to 6 players: 4, 8, 14, 20 rounds give 4x .. 1x, more 1x
    [InlineData(7, 3, 3200)]   // 7 to 15: doubled, 3, 5, 7, 10 rounds
    [InlineData(15, 5, 2400)]
    [InlineData(16, 4, 1200)]  // more: tripled, 1 to 4 rounds
    public void CalculateScoreByTierAndRounds(int players, int rounds, int expected)
    {
        Assert.Equal(expected, CountdownScreen.CalculateScore(400, rounds, players));
    }

    [Fact]
    public void CardTimerTakesFourteenSecondsOffAndEndsOnlyAfterHalfItsTime()
    {
        TheGame.MainMenu();
        GameThread.Run(() =>
        {
            // The card is never added to the host. The test calls its input and update methods
            // itself on the game thread, against the clock of MainGame.Instance.
            MainGame game = MainGame.Instance;
            QuestionScreen card = new QuestionScreen(QuestionScreen.PickRandomQuestion(), 0);
            TimeSpan start = game.CurrentTime.TotalGameTime;
            Func<double, double, GameTime> at = (seconds, elapsed) =>
                new GameTime(start + TimeSpan.FromSeconds(seconds), TimeSpan.FromSeconds(elapsed));
            Action<Keys, double> press = (key, seconds) =>
            {
                game.CurrentTime = at(seconds, 0);
                InputState input = new InputState();
                for (int i = 0; i < 4; i++)
                    input.CurrentKeyboard[i] = new KeyboardState(key);
                card.HandleInput(input);
                card.Update(at(seconds, 0), false, false);
            };
            card.Update(at(0, 1), false, false);     // shown
            card.Update(at(0, 0), false, false);     // the timer starts

            press(Keys.X, 1);                        // too early
            for (int i = 0; i < 20; i++)             // 14 count, 1.1 s each: 15.4 s
                press(Keys.A, 1);
            press(Keys.X, 2);                        // 17.4 s of 35 gone
            // Half of 35 s is 17.5 s, so 17.4 s keeps the card open and 17.6 s ends it.
            Assert.False(card.IsExiting());
            press(Keys.X, 2.2);                      // 17.6 s: past half
            Assert.True(card.IsExiting());
        });
    }

    static readonly TimeSpan Frame = TimeSpan.FromSeconds(1 / 60.0);

    /// <summary>
    /// Runs a minigame as its host does, until it exits, until holds, or for the seconds given: each
    /// frame the keys that steer picks are held, then it handles its input and is updated. Returns
    /// the seconds run.
    /// </summary>
    static double Play(GameScreen game, double seconds, Func<bool> until = null, Func<IEnumerable<Keys>> steer = null)
    {
        int frame = 0;
        try
        {
            // Stops after seconds times 60 frames, once the screen is exiting, or once until
            // holds. All three are checked before each frame, so a condition that is already true
            // runs no frame.
            for (; frame < seconds * 60 && !game.IsExiting() && (until == null || !until()); frame++)
            {
                GameThread.Hold(steer == null ? new Keys[0] : steer().ToArray());
                game.HandleInput(new InputState());
                game.Update(new GameTime(TimeSpan.Zero, Frame), false, false);
            }
        }
        finally
        {
            // Releases every key even when an assertion or exception leaves the loop, so no key
            // stays held for later tests.
            GameThread.Hold();
        }
        return frame / 60.0;
    }

    /// <summary>
    /// Where the minigame's two pieces, bats or racers, held in its private field, stand.
    /// </summary>
    static Vector2[] Pieces(GameScreen game, string field)
    {
        Array pieces = (Array)game.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
        return pieces.Cast<object>().Select(p => (Vector2)p.GetType().GetField("Position").GetValue(p)).ToArray();
    }

    /// <summary>
    /// The keys that move the pieces toward the point: W/A/S/D the first, the arrows the second.
    /// </summary>
    static IEnumerable<Keys> Toward(Vector2[] pieces, Vector2 point)
    {
        Keys[][] keys = { new[] { Keys.D, Keys.A, Keys.S, Keys.W }, new[] { Keys.Right, Keys.Left, Keys.Down, Keys.Up } };
        for (int i = 0; i < 2; i++)
        {
            // Uses a 10-pixel dead zone. A piece at (100, 50) and a point at (200, 50) give an
            // offset of (-100, 0), so only the piece's right key is held; within 10 pixels on an
            // axis, no key is sent for that axis.
            Vector2 off = pieces[i] - point;
            if (off.X < -10) yield return keys[i][0];
            if (off.X > 10) yield return keys[i][1];
            if (off.Y < -10) yield return keys[i][2];
            if (off.Y > 10) yield return keys[i][3];
        }
    }

    [Fact]
    public void BatsDriftOnTheirOwnAndSteeredAlongTheLineToItsEndFinishEarly()
    {
        TheGame.MainMenu();
        GameThread.Run(() =>
        {
            // Without keys a flare pushes the moving bat as soon as play starts. The bats miss the
            // line, the score runs up to the target, and the minigame ends 1.5 s after.
            GameplayScreen idle = new GameplayScreen(3, 2, 4);
            idle.LoadContent();
            Play(idle, 5, idle.IsPlaying);
            Vector2 start = Pieces(idle, "m_Rackets")[0];
            Play(idle, 0.1);
            Assert.NotEqual(start, Pieces(idle, "m_Rackets")[0]);
            // The score then gets up to 40 s to reach the target. What Play returns after that is
            // the delay before exit, which is expected near 1.5 s.
            Play(idle, 40, () => idle.GetScore() >= idle.TargetScore);
            Assert.InRange(Play(idle, 5), 1.4, 1.6);
            Assert.True(idle.IsExiting());
            Assert.Equal(idle.TargetScore, idle.GetScore());

            // Steered onto the line and along it past its end, the bats finish it long before.
            Vector2 end = new Vector2(TheGame.Game.GetWidth() + 200, TheGame.Game.GetHeight() / 2);
            GameplayScreen walk = new GameplayScreen(3, 2, 4);
            Assert.InRange(Play(walk, 40, steer: () => Toward(Pieces(walk, "m_Rackets"), end)), 3, 12);
            Assert.True(walk.IsExiting());
            Assert.InRange(walk.GetScore(), 0, walk.TargetScore / 4);
        });
    }

    [Fact]
    public void RacersDriftOnTheirOwnAndSteeredOntoTheTargetFinishEarly()
    {
        TheGame.MainMenu();
        GameThread.Run(() =>
        {
            // Without keys the racers drift from the count-down's end, the score runs up to the
            // target, and the minigame ends 1.5 s after.
            CountdownScreen idle = new CountdownScreen(3, 2, 4);
            // Not ready after 2.9 s but ready within the next second puts the end of the
            // count-down between 2.9 and 3.9 s.
            Play(idle, 2.9);
            Assert.False(idle.IsReady());
            Play(idle, 1, idle.IsReady);
            Vector2[] start = Pieces(idle, "racers");
            Play(idle, 0.1);
            Vector2[] moved = Pieces(idle, "racers");
            Assert.True(start[0] != moved[0] && start[1] != moved[1]);
            Play(idle, 40, () => idle.GetScore() >= idle.TargetScore);
            Assert.InRange(Play(idle, 5), 1.4, 1.6);
            Assert.True(idle.IsExiting());
            Assert.Equal(idle.TargetScore, idle.GetScore());

            // Both steered onto the target: it ends long before.
            CountdownScreen race = new CountdownScreen(3, 2, 4);
            // Steering both racers to the screen centre must end the minigame within 3 to 8 s,
            // with the score at most a third of the target.
            Assert.InRange(Play(race, 40, steer: () => Toward(Pieces(race, "racers"), TheGame.Game.GetCenter())), 3, 8);
            Assert.True(race.IsExiting());
            Assert.InRange(race.GetScore(), 0, race.TargetScore / 3);
        });
    }

    [Fact]
    public void PauseMenuResumesOrQuitsTheRoundAndItsChild()
    {
        RoundScreen round = StartRound();
        // Waits until the round has pushed its first child and that child is active, so that
        // Escape reaches a running round.
        TheGame.Until(() => round.GetActiveChild() != null && round.GetActiveChild().ScreenState() == GameState.Active, 5);
        GameScreen child = round.GetActiveChild();

        // Escape opens the pause menu as a MainMenuScreen. Its first entry resumes the round and
        // its second quits it.
        TheGame.Press(Keys.Escape);
        Assert.True(TheGame.Until(() => TheGame.Active<MainMenuScreen>(), 5));
        TheGame.Press(Keys.Enter);                   // resume
        Assert.True(TheGame.Until(() => TheGame.Top<MainMenuScreen>() == null, 5));
        Assert.Contains(round, TheGame.Screens);

        TheGame.Press(Keys.Escape);
        Assert.True(TheGame.Until(() => TheGame.Active<MainMenuScreen>(), 5));
        TheGame.Press(Keys.Down);
        TheGame.Press(Keys.Enter);                   // quit
        Assert.True(TheGame.Until(() => !TheGame.Screens.Contains(round) && !TheGame.Screens.Contains(child), 5));
        Assert.True(TheGame.Until(() => TheGame.Top<MainMenuScreen>() == null, 5));
        Assert.IsType<MatchScreen>(Top());
    }

    // The panel keeps its title in ErrorState's own field.
    static string TitleOf(OptionsPanel panel)
    {
        // GetField is called on ErrorState's type because a private field declared in a base class
        // is not returned through the derived type.
        return (string)typeof(ErrorState).GetField("title", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
    }
}
