/*
 * Drives the ad browser component inside a running Game1 with GameThread key presses. It checks
 * that list selection wraps, that Enter opens the detail view and then the screenshots, and that
 * Escape steps back one view at a time. A second component, holding a single ad with box art and
 * no screenshots, checks that Enter in its detail view keeps that view and that the view still
 * draws. A final Escape from the list exits the game, raises OnClose once and removes the
 * component.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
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

        // Selection starts at 0: Up wraps to the last ad, then two presses of Down go to 0 and
        // then 1.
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

        // An ad with box art and no screenshots: select in its detail view keeps the detail view.
        string folder = Directory.CreateTempSubdirectory().FullName;
        File.Copy(Path.Combine(game.Content.RootDirectory, "_3D-box.xnb"), Path.Combine(folder, "_3D-box.xnb"));
        UnAdComp bare = GameThread.Run(() => new UnAdComp(game, null, new[] { new UnAd(new ContentManager(game.Services, folder), "t", "_3D-", "s", "l") }, comp.Font, null));
        GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
        // Alternates no keys with Enter, one update each, so each Enter is a fresh press: the
        // first opens the detail view and the second is the press under test.
        foreach (Keys[] held in new[] { new Keys[0], new[] { Keys.Enter }, new Keys[0], new[] { Keys.Enter } })
        {
            GameThread.Hold(held);
            GameThread.Run(() => bare.Update(time));
        }
        // Releases all keys so later presses start clean.
        GameThread.Hold();
        Assert.Equal(DisplayState.Detail, bare.DisplayState);
        GameThread.Run(() => bare.Draw(time));
        Directory.Delete(folder, true);

        bool exiting = false;
        int closed = 0;
        game.Exiting += (s, e) => exiting = true;
        comp.OnClose += (s, e) => closed++;
        GameThread.Press(game, Keys.Escape);
        Assert.True(exiting);
        Assert.Equal(1, closed);
        Assert.DoesNotContain(comp, game.Components);
    }
}
