using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs every game call on one thread, the one that made the window and its GL context, and
/// presses keys the way the window's keyboard does: held for one frame, then let go.
/// </summary>
public static class GameThread
{
    static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
    static readonly FieldInfo keysField = typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic);

    static readonly Thread thread;

    static GameThread()
    {
        thread = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); });
        thread.IsBackground = true;
        thread.Start();
    }

    public static T Run<T>(Func<T> f)
    {
        if (Thread.CurrentThread == thread) return f();
        T result = default(T);
        Exception error = null;
        using (var done = new ManualResetEventSlim())
        {
            work.Add(() => { try { result = f(); } catch (Exception e) { error = e; } done.Set(); });
            done.Wait();
        }
        if (error != null) throw new Exception("on the game thread", error);
        return result;
    }

    public static void Run(Action a) { Run(() => { a(); return 0; }); }

    public static void Frames(Game game, int count)
    {
        Run(() => { for (int i = 0; i < count; i++) game.RunOneFrame(); });
    }

    /// <summary>
    /// Holds these keys down, and lets go of all others, until the next call.
    /// </summary>
    public static void Hold(params Keys[] keys)
    {
        Run(() => {
            var held = (List<Keys>)keysField.GetValue(null);
            held.Clear();
            held.AddRange(keys);
        });
    }

    public static void Press(Game game, Keys key)
    {
        Run(() => {
            var keys = (List<Keys>)keysField.GetValue(null);
            keys.Add(key);
            try { game.RunOneFrame(); } finally { keys.Remove(key); }
            game.RunOneFrame();
        });
    }
}
