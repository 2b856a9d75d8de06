/*
 * Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, the Guide and the
 * marketplace), which MonoGame does not have. Only the members the game calls. One local profile
 * signs in at PlayerIndex.One when the game starts: its gamertag is the user name of the process,
 * it is signed in to LIVE, not a guest, may join online sessions, may not buy, and has no friends.
 * The Guide answers unpaid (trial) and refuses what it would show.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        // The app-store stand-in answers unpaid. Nothing outside the tests sets it.
        public static bool IsTrialMode { get; private set; } = true;

        public static bool IsVisible => false;

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("The marketplace can't be reached.");
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            throw new InvalidOperationException("Messages can't be sent.");
        }
    }

    public abstract class Gamer
    {
        public static GamerCollection<SignedInGamer> SignedInGamers { get; } = new GamerCollection<SignedInGamer>();

        public string Gamertag { get; protected set; }

        public object Tag { get; set; }
    }

    public sealed class FriendGamer : Gamer
    {
        public bool IsOnline { get; private set; }
    }

    public sealed class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public bool IsGuest { get; private set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            IsSignedInToLive = true;
        }

        public IEnumerable<FriendGamer> GetFriends()
        {
            return new FriendGamer[0];
        }

        internal static void SignIn(SignedInGamer gamer)
        {
            SignedInGamers.Add(gamer);
            SignedIn?.Invoke(null, new SignedInEventArgs(gamer));
        }
    }

    public sealed class GamerPrivileges
    {
        public bool AllowOnlineSessions => true;
        public bool AllowPurchaseContent => false;
    }

    public enum GamerPresenceMode { None }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public sealed class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public sealed class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public sealed class GamerCollection<T> : IEnumerable<T> where T : Gamer
    {
        private readonly List<T> gamers = new List<T>();

        public int Count => gamers.Count;

        public T this[PlayerIndex index]
        {
            get { return gamers.Find(g => (g as SignedInGamer).PlayerIndex == index); }
        }

        internal void Add(T gamer) { gamers.Add(gamer); }

        public IEnumerator<T> GetEnumerator() { return gamers.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Signs the local profile in at PlayerIndex.One on the first update, as the console does when
    /// a game starts with a profile signed in.
    /// </summary>
    public sealed class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                SignedInGamer.SignIn(new SignedInGamer(Environment.UserName, PlayerIndex.One));
            base.Update(gameTime);
        }
    }
}
