using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

public class StartupTests
{
    [Fact]
    public void OpeningThenTitleThenEnterReachesTheMainMenuWithHelpOnTopInTrial()
    {
        Assert.True(TheGame.Until(() => TheGame.Screens.OfType<TitleScreen>().Any(s => s.ScreenState() == GameState.Active) || TheGame.Top<MatchScreen>() != null));
        if (TheGame.Top<MatchScreen>() == null)
        {
            Assert.Equal(GameState2.GameMenu, TheGame.Game.GetState());
            TheGame.Press(Keys.Enter);
        }
        Assert.True(TheGame.Until(() => TheGame.Top<MatchScreen>() != null));
        Assert.Equal(GameState2.MainMenu, TheGame.Game.GetState());
        Assert.True(TheGame.Until(() => TheGame.Screens.Last() is LevelMenu));
    }
}
