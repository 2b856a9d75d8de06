/*
 * Checks that start-up passes through the title screen and leaves the main menu active.
 */
using Xunit;

public class StartupTests
{
    [Fact]
    public void OpeningThenTitleThenEnterReachesTheMainMenu()
    {
        MatchScreen menu = TheGame.MainMenu();
        Assert.True(TheGame.StartedThroughTitle);
        Assert.Equal(GameState.Active, menu.ScreenState());
    }
}
