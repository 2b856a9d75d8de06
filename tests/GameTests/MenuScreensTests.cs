using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Help, credits and purchase, reached from the main menu as a player reaches them.
/// </summary>
public class MenuScreensTests
{
    [Fact]
    public void HelpFromTheMainMenuMovesThroughItsEntriesAndItsLastEntryClosesIt()
    {
        TheGame.Choose(TheGame.MainMenu(), -245423469);
        Assert.True(TheGame.Until(() => TheGame.Active<LevelMenu>()));
        LevelMenu help = TheGame.Top<LevelMenu>();

        // In trial the trial-only entry is listed, first.
        Assert.Same(LevelMenu.DefaultItem, GameThread.Run(() => help.GetSelectedEntry()));
        TheGame.Press(Keys.Down);
        Assert.Same(LevelMenu.Items[1], GameThread.Run(() => help.GetSelectedEntry()));
        TheGame.Press(Keys.Up);
        TheGame.Press(Keys.Up);
        Assert.Equal(StringLookup.Get(-245427993), TheGame.Selected(help));

        TheGame.Press(Keys.Enter);
        Assert.True(TheGame.Until(() => TheGame.Top<LevelMenu>() == null));
        Assert.IsType<MatchScreen>(TheGame.Screens.Last());
    }

    [Fact]
    public void HelpListsTheTrialEntryOnlyWhileTrial()
    {
        TheGame.MainMenu();
        LevelMenu help = GameThread.Run(() => new LevelMenu());
        GameThread.Run(() => TheGame.Host.AddComponent(help));
        TheGame.Frames(1);
        Assert.Same(LevelMenu.DefaultItem, GameThread.Run(() => help.GetSelectedEntry()));
        try
        {
            // Paid while help is open: the entry goes; help built when paid never lists it.
            TheGame.Paid(true);
            TheGame.Frames(1);
            Assert.Same(LevelMenu.Items[1], GameThread.Run(() => help.GetSelectedEntry()));
            LevelMenu paidHelp = GameThread.Run(() => new LevelMenu());
            Assert.Same(LevelMenu.Items[1], GameThread.Run(() => paidHelp.GetSelectedEntry()));
        }
        finally
        {
            TheGame.Paid(false);
        }
    }

    [Fact]
    public void PurchaseInTrialShowsTheGamesOwnDialogWhichEnterCloses()
    {
        TheGame.Choose(TheGame.MainMenu(), -245423607);
        Assert.True(TheGame.Until(() => TheGame.Active<ErrorState>()));
        Assert.Equal(StringLookup.Get(-245420915), GameThread.Run(() => TheGame.Top<ErrorState>().Description));

        TheGame.Press(Keys.Enter);
        Assert.True(TheGame.Until(() => TheGame.Top<ErrorState>() == null));
    }

    [Fact]
    public void WhenPaidCreditsTakesPurchasesPlaceAndItsDialogClosesOnEnter()
    {
        MatchScreen menu = TheGame.MainMenu();
        try
        {
            TheGame.Paid(true);
            TheGame.Frames(1);
            TheGame.Select(menu, StringLookup.Get(-245418802));
            // Once round the list: purchase is gone and credits sits where it was, before the last entry.
            var seen = new System.Collections.Generic.List<string>();
            do
            {
                seen.Add(TheGame.Selected(menu));
                TheGame.Press(Keys.Down);
            } while (TheGame.Selected(menu) != StringLookup.Get(-245418802) && seen.Count < 10);
            Assert.Equal(new[] { StringLookup.Get(-245418802), StringLookup.Get(-245423356), StringLookup.Get(-245423666),
                StringLookup.Get(-245423790), StringLookup.Get(-245423469) }, seen);

            TheGame.Press(Keys.Enter);
            Assert.True(TheGame.Until(() => TheGame.Active<CreditsScreen>()));
            TheGame.Press(Keys.Enter);
            Assert.True(TheGame.Until(() => TheGame.Top<CreditsScreen>() == null));
            Assert.Same(menu, TheGame.Screens.Last());
        }
        finally
        {
            TheGame.Paid(false);
            // The swap is one-way: the next test gets a main menu built in trial.
            GameThread.Run(() => TheGame.Host.RemoveComponent(menu));
        }
    }
}
