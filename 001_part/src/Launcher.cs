using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;

#if WINDOWS || XBOX
internal static class Launcher
{
    public static int ExitCode = -2;
    public static bool IsInitialized = false;
    public static bool IsCancelled = false;
    public static bool IsMuted = false;
    public static bool IsLoaded = false;

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main(string[] args)
    {
        try
        {
            using (MainGame game = new MainGame())
            {
                game.GetTracker();
                game.Run();
            }
        }
        catch (Exception e)
        {
            // The failed game's GL context was only queued for deletion by its next frame, and its display
            // is gone now: deleting it in the report game's first frame would crash, so it is dropped.
            ((List<IntPtr>)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            using (WrappedTextGame game = new WrappedTextGame(e.Message + "\n" + e.StackTrace)) game.Run(); // WrappedTextGame is used to report any fatal errors to user in the form of a message
        }
    }
}
#endif
