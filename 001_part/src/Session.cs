/*
 * The score-sharing component. Register runs a sync of the PresenceTracker's Store for the active
 * gamer: the Store's packets are sent through the network session one a frame until the end
 * marker comes back, each one read back into the Store, then the Store is flushed and the
 * callback runs. While enabled, new data marked by NewAchievement starts another sync.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

public sealed class Session : GameComponent
{
    private readonly int syncId;
    private readonly NetworkSession network = new NetworkSession();
    private readonly PacketWriter writer = new PacketWriter();
    private readonly PacketReader reader = new PacketReader();
    private ISaveable store;
    private SignedInGamer gamer;
    private Callback finished;
    private bool stopWhenDone;
    private bool syncing;
    private bool newData;

    public Session(int syncId, Game game)
        : base(game)
    {
        this.syncId = syncId;
        Enabled = false;
    }

    /// <summary>
    /// Starts a sync for the active gamer and enables the session; the callback runs when the sync
    /// is done. With stop the session is disabled after it.
    /// </summary>
    public void Register(Callback callback, bool stop)
    {
        gamer = Gamer.SignedInGamers[MainGame.Instance.ActivePlayer];
        finished = callback;
        stopWhenDone = stop;
        Enabled = true;
        StartSync();
    }

    public bool IsSyncing()
    {
        return syncing;
    }

    public SignedInGamer GetGamer()
    {
        return gamer;
    }

    public void NewAchievement()
    {
        newData = true;
    }

    private void StartSync()
    {
        store = MainGame.Instance.GetTracker().Store;
        store.ResetState(syncId);
        newData = false;
        syncing = true;
    }

    public override void Update(GameTime gameTime)
    {
        if (!syncing && newData)
            StartSync();

        if (syncing)
        {
            store.SendPacket(writer);
            network.SendData(writer);

            bool done = false;
            while (network.IsDataAvailable)
            {
                network.ReceiveData(reader);
                done |= store.ReceivePacket(reader);
            }

            if (done)
                EndSync();
        }

        base.Update(gameTime);
    }

    private void EndSync()
    {
        syncing = false;
        store.FlushIfDirty();
        if (stopWhenDone)
            Enabled = false;

        Callback callback = finished;
        finished = null;
        if (callback != null)
            callback();
    }
}
