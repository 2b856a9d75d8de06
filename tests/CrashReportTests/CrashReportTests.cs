/*
 * Builds a WrappedTextGame on the game thread with a two-line message whose second line is 250
 * characters long. It runs two frames, then reads the game's private font and Msg fields by
 * reflection to check how the text was wrapped.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

public class CrashReportTests
{
    [Fact]
    public void ReportShowsTheTextWithLongLinesBrokenByAHyphenAndANewLine()
    {
        string line = new string('x', 250);
        WrappedTextGame game = GameThread.Run(() => new WrappedTextGame("Failed\n" + line));
        GameThread.Frames(game, 2);

        Func<string, object> field = name => typeof(WrappedTextGame).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
        Assert.IsType<SpriteFont>(field("font"));
        Assert.Equal("Failed\n" + line.Substring(0, 100) + "-\n" + line.Substring(100, 100) + "-\n" + line.Substring(200), field("Msg"));
    }
}
