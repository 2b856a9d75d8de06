using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using UnalliedAdComponent;

public class AdBrowserTests
{
    [Fact]
    public void ListMovesAndWrapsDetailAndScreenshotsOpenEscapeStepsBackAndCloses()
    {
        Game1 game = GameThread.Run(() => new Game1());
        game.Content.RootDirectory = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Content");
        GameThread.Frames(game, 3);
        UnAdComp comp = GameThread.Run(() => { foreach (var c in game.Components) if (c is UnAdComp u) return u; return null; });
        Assert.NotNull(comp);

        GameThread.Press(game, Keys.Up);
        Assert.Equal(comp.Ads.Length - 1, comp.SelectedIndex);
        GameThread.Press(game, Keys.Down);
        GameThread.Press(game, Keys.Down);
        Assert.Equal(1, comp.SelectedIndex);

        GameThread.Press(game, Keys.Enter);
        Assert.Equal(DisplayState.Detail, comp.DisplayState);
        GameThread.Press(game, Keys.Enter);
        Assert.Equal(DisplayState.Screenshots, comp.DisplayState);
        GameThread.Press(game, Keys.Escape);
        Assert.Equal(DisplayState.Detail, comp.DisplayState);
        GameThread.Press(game, Keys.Escape);
        Assert.Equal(DisplayState.Main, comp.DisplayState);

        bool exiting = false;
        game.Exiting += (s, e) => exiting = true;
        GameThread.Press(game, Keys.Escape);
        Assert.True(exiting);
        Assert.DoesNotContain(comp, game.Components);
    }
}
