/*
 * Drives the shared game with key presses and stepped frames to check what the main menu's second
 * entry opens, both in trial and when paid. Each test starts from a new main menu with nothing
 * above it. Every wait goes through TheGame.Until, so a missed screen fails an assertion.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// The main menu's second entry: the card-count dialog in trial, LevelMenu2 and FlowController when paid.
/// </summary>
public class QuickDrawTests
{
    /// <summary>
    /// Reads the selected text on the game thread after each Down press and opens the entry once it
    /// matches.
    /// </summary>
    static void OpenSecondEntry(MatchScreen menu)
    {
        while (GameThread.Run(() => menu.GetSelectedEntry().GetText()) != StringLookup.Get(-245423790))
            TheGame.Press(Keys.Down);
        TheGame.Press(Keys.Enter);
    }

    [Fact]
    public void InTrialTheSecondEntryShowsTheCardCountDialogAndNoLevelMenu2()
    {
        OpenSecondEntry(TheGame.MainMenu());

        Assert.True(TheGame.Until(() => TheGame.Screens.Last() is ErrorState));
        ErrorState dialog = (ErrorState)TheGame.Screens.Last();
        Assert.Equal(StringLookup.Get(-245420643) + QuestionScreen.Questions.Count + StringLookup.Get(-245420697), dialog.Description);
        Assert.Empty(TheGame.Screens.OfType<LevelMenu2>());
        Assert.Empty(TheGame.Screens.OfType<FlowController>());
    }

    [Fact]
    public void InTrialFlowControllerRefusesToPickACard()
    {
        TheGame.MainMenu();
        // The flow is added straight to the host, without going through the menu, so its refusal
        // in trial can be seen directly.
        GameThread.Run(() => TheGame.Host.AddComponent(new FlowController(2)));
        Assert.True(TheGame.Until(() => TheGame.Screens.Last() is MessagePanel && TheGame.Screens.Last().ScreenState() == GameState.Active));

        // The panel is closed by a direct call: a key held in a frame that throws would stay held.
        GameThread.Run(() => TheGame.Screens.Last().ExitScreen());
        // The condition never holds, so this one-second wait can only end with the exception
        // raised by a following frame; its inner exception carries the refusal message.
        System.Exception e = Assert.ThrowsAny<System.Exception>(() => TheGame.Until(() => false, 1));
        Assert.Equal(StringLookup.Get(-245424213), e.InnerException.Message);
        Assert.Empty(TheGame.Screens.OfType<QuestionScreen>());
        GameThread.Run(() => TheGame.Host.RemoveComponent(TheGame.Top<FlowController>()));
    }

    [Fact]
    public void PaidFlowWaitsForEachChildDrawsFromTheDeckThenClosesAndReturnsToTheMenu()
    {
        // Paid mode is set before the try so that the finally puts the shared game back into trial
        // for the tests that follow.
        TheGame.Paid(true);
        try
        {
            MatchScreen menu = TheGame.MainMenu();
            OpenSecondEntry(menu);
            Assert.True(TheGame.Until(() => TheGame.Active<LevelMenu2>()));
            TheGame.Press(Keys.Enter);
            Assert.True(TheGame.Until(() => TheGame.Top<FlowController>() != null));
            Assert.True(TheGame.Until(() => TheGame.Top<LevelMenu2>() == null));

            // The flow of the menu's smallest count is swapped for a two-round one on a two-card deck.
            FlowController flow = null;
            GameThread.Run(() =>
            {
                foreach (GameScreen s in TheGame.Host.GetComponents().Where(s => !(s is MatchScreen)))
                    TheGame.Host.RemoveComponent(s);
                flow = new FlowController(2);
                // Take keeps the first two entries in the dictionary's enumeration order, which
                // gives a deck of two cards.
                flow.RoundData = flow.RoundData.Take(2).ToDictionary(p => p.Key, p => p.Value);
                TheGame.Host.AddComponent(flow);
            });
            int[] deck = GameThread.Run(() => flow.RoundData.Keys.ToArray());
            int[][] left = new int[2][];

            for (int round = 0; round < 2; round++)
            {
                Assert.True(TheGame.Until(() => flow.GetActiveChild() is MessagePanel p && p.ScreenState() == GameState.Active));
                // Thirty frames later the panel is still the active child, so it waits for Enter
                // rather than closing by itself.
                TheGame.Frames(30);
                Assert.IsType<MessagePanel>(flow.GetActiveChild());
                TheGame.Press(Keys.Enter);
                Assert.True(TheGame.Until(() => flow.GetActiveChild() is QuestionScreen));
                // The keys are read once the card is showing, so each snapshot is what remains in
                // the deck after that draw.
                left[round] = GameThread.Run(() => flow.RoundData.Keys.ToArray());

                // The card's own keys: A takes time off it, X ends it past half its time.
                QuestionScreen card = (QuestionScreen)flow.GetActiveChild();
                Assert.True(TheGame.Until(() => card.GetTransitionPosition() == 0));
                TheGame.Frames(2);
                for (int i = 0; i < 14; i++)
                    TheGame.Press(Keys.A);
                // After fourteen A presses and 150 frames the same card is still active, so it is
                // X that ends it.
                TheGame.Frames(150);
                Assert.Same(card, flow.GetActiveChild());
                TheGame.Press(Keys.X);
                Assert.True(TheGame.Until(() => card.ScreenState() == GameState.TransitionOff));
            }

            // The first card left the deck, the second used it up, and the deck was filled again.
            Assert.Single(left[0]);
            Assert.Contains(left[0][0], deck);
            // The second draw emptied the deck, which was then refilled to the count of visible
            // questions.
            Assert.Equal(QuestionScreen.GetVisibleQuestions().Count, left[1].Length);

            Assert.True(TheGame.Until(() => flow.GetActiveChild().GetType() == typeof(ErrorState)));
            ErrorState closing = (ErrorState)flow.GetActiveChild();
            Assert.Equal(StringLookup.Get(-245424283) + 2 + StringLookup.Get(-245424329), closing.Description);
            TheGame.Frames(30);
            Assert.Contains(flow, TheGame.Screens);
            TheGame.Press(Keys.Enter);
            // The closing dialog stays until Enter; after that the flow leaves the host and the
            // menu it was opened from becomes active again.
            Assert.True(TheGame.Until(() => !TheGame.Screens.Contains(flow) && menu.ScreenState() == GameState.Active));
        }
        finally
        {
            TheGame.Paid(false);
        }
    }
}
