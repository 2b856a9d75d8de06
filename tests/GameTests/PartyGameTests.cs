using System;
using System.Collections.Generic;
using System.Linq;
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
        public ResultsRound(int[] scores, GameScreen closing) : base(scores.Length, 1, 0, true, true)
        {
            SetRoundScores(scores);
            SetStep(RoundStep.Results);
            ActiveChild = closing;
        }

        public static string Rank(int score) { return ScoreRank(score); }
    }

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

        for (int step = 0; step < 300 && TheGame.Screens.Contains(round); step++)
        {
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
                if (top is OptionsPanel panel)
                    results = panel;
                TheGame.Press(Keys.Enter);
            }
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
        Assert.Equal(StringLookup.Get(-245422406) + 1 + StringLookup.Get(-245422504) + 2 + StringLookup.Get(-245422506), TitleOf(results));
        Assert.Equal(2, results.Options.Length);
    }

    [Theory]
    [InlineData(new[] { 300, 100, 300, 50 }, new[] { 4 })]
    [InlineData(new[] { 100, 50, 50 }, new[] { 2, 3 })]
    [InlineData(new[] { 0, 0 }, new[] { 1, 2 })]
    [InlineData(new[] { 7 }, new[] { 1 })]
    public void ResultsNameTheLowestScoresAndTheirTies(int[] scores, int[] first)
    {
        TheGame.MainMenu();
        ErrorState closing = GameThread.Run(() => new ErrorState("t", "m", null));
        ResultsRound round = GameThread.Run(() => new ResultsRound(scores, closing));
        GameThread.Run(() => TheGame.Host.AddComponent(round));
        GameThread.Run(() => TheGame.Host.AddComponent(closing));
        TheGame.Until(() => closing.ScreenState() == GameState.Active, 5);
        TheGame.Press(Keys.Enter);

        Assert.True(TheGame.Until(() => TheGame.Top<OptionsPanel>() != null, 5));
        OptionsPanel panel = TheGame.Top<OptionsPanel>();
        string title = StringLookup.Get(-245422406) + string.Join(StringLookup.Get(-245422504), first) + StringLookup.Get(-245422506);
        Assert.Equal(title, TitleOf(panel));
        Assert.Equal(scores.Length, panel.Options.Length);
    }

    [Theory]
    [InlineData(0, -245422543)]
    [InlineData(1, -245422113)]
    [InlineData(499, -245422113)]
    [InlineData(500, -245422142)]
    [InlineData(7999, -245424001)]
    [InlineData(8000, -245424030)]
    [InlineData(9999, -245424030)]
    public void ScoreRankTiers(int score, int name)
    {
        Assert.Equal(StringLookup.Get(name), ResultsRound.Rank(score));
    }

    [Theory]
    [InlineData(2, 4, 1600)]   // up to 6 players: 4, 8, 14, 20 rounds give 4x .. 1x
    [InlineData(6, 5, 1200)]
    [InlineData(2, 20, 400)]
    [InlineData(2, 21, 400)]
    [InlineData(7, 3, 3200)]   // 7 to 15: doubled, 3, 5, 7, 10 rounds
    [InlineData(15, 10, 800)]
    [InlineData(16, 1, 4800)]  // more: tripled, 1 to 4 rounds
    [InlineData(30, 5, 1200)]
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
            Assert.False(card.IsExiting());
            press(Keys.X, 2.2);                      // 17.6 s: past half
            Assert.True(card.IsExiting());
        });
    }

    static bool PlayUntilExit(GameScreen game, Func<int> score, int target, out double seconds, out int scoreAtExit)
    {
        GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero);
        TimeSpan frame = TimeSpan.FromSeconds(1 / 60.0);
        TimeSpan reached = TimeSpan.Zero;
        for (int i = 0; i < 60 * 40 && !game.IsExiting(); i++)
        {
            time = new GameTime(time.TotalGameTime + frame, frame);
            game.Update(time, false, false);
            if (reached == TimeSpan.Zero && score() >= target)
                reached = time.TotalGameTime;
        }
        seconds = (time.TotalGameTime - reached).TotalSeconds;
        scoreAtExit = score();
        return game.IsExiting();
    }

    [Fact]
    public void MinigamesEndSoonAfterTheScoreReachesTheTarget()
    {
        TheGame.MainMenu();
        GameThread.Run(() =>
        {
            CountdownScreen countdown = new CountdownScreen(3, 2, 4);
            countdown.Update(new GameTime(TimeSpan.FromSeconds(2.9), TimeSpan.FromSeconds(2.9)), false, false);
            Assert.False(countdown.IsReady());         // still counting down

            Assert.True(PlayUntilExit(countdown, countdown.GetScore, countdown.TargetScore, out double after, out int score));
            Assert.Equal(countdown.TargetScore, score);
            Assert.InRange(after, 1.4, 1.6);

            GameplayScreen walk = new GameplayScreen(3, 2, 4);
            Assert.True(PlayUntilExit(walk, walk.GetScore, walk.TargetScore, out after, out score));
            Assert.Equal(walk.TargetScore, score);
            Assert.InRange(after, 1.4, 1.6);
        });
    }

    [Fact]
    public void PauseMenuResumesOrQuitsTheRoundAndItsChild()
    {
        RoundScreen round = StartRound();
        TheGame.Until(() => round.GetActiveChild() != null && round.GetActiveChild().ScreenState() == GameState.Active, 5);
        GameScreen child = round.GetActiveChild();

        TheGame.Press(Keys.Escape);
        Assert.True(TheGame.Until(() => TheGame.Top<MainMenuScreen>()?.ScreenState() == GameState.Active, 5));
        TheGame.Press(Keys.Enter);                   // resume
        Assert.True(TheGame.Until(() => TheGame.Top<MainMenuScreen>() == null, 5));
        Assert.Contains(round, TheGame.Screens);

        TheGame.Press(Keys.Escape);
        Assert.True(TheGame.Until(() => TheGame.Top<MainMenuScreen>()?.ScreenState() == GameState.Active, 5));
        TheGame.Press(Keys.Down);
        TheGame.Press(Keys.Enter);                   // quit
        Assert.True(TheGame.Until(() => !TheGame.Screens.Contains(round) && !TheGame.Screens.Contains(child), 5));
        Assert.True(TheGame.Until(() => TheGame.Top<MainMenuScreen>() == null, 5));
        Assert.IsType<MatchScreen>(Top());
    }

    // The panel keeps its title in ErrorState's own field.
    static string TitleOf(OptionsPanel panel)
    {
        return (string)typeof(ErrorState).GetField("title", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
    }
}
