/*
 * Tests the signed-in profile's progress record, the trophy Store behind the leaderboard, the
 * session sync that sends the Store, and the leaderboard screen. The tracker's Store, the gamer's
 * Tag and the paid state are shared across tests, so tests that change them restore them in
 * finally blocks. Some tests drive the menus with key presses; others build records and stores
 * directly on the game thread and check worked numbers against them.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

/// <summary>
/// The signed-in profile: its progress record, the trophy Store, the sync and the leaderboard.
/// The game keeps its store and record files in isolated storage between runs, so each test sets
/// up the state it needs first.
/// </summary>
public class ProfileTests
{
    static SignedInGamer Player => GameThread.Run(() => Gamer.SignedInGamers[PlayerIndex.One]);

    static string RecordFile => string.Format(PresenceTracker.GamerFileFormat, Player.Gamertag);

    /// <summary>
    /// Writes a progress record file as ProgressRecord.Save lays it out, dated as given.
    /// </summary>
    static void WriteRecord(IsolatedStorageFile storage, DateTime played, int level, int coins = 0, bool hasCup = false)
    {
        // FileMode.Create replaces any record already there. The fields are written in order: the
        // played time as ticks, the level, the coins, seven zero ints, five false flags, hasCup as
        // the sixth flag and one last false flag.
        using (Stream stream = storage.OpenFile(RecordFile, FileMode.Create))
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write(played.Ticks);
            writer.Write(level);
            writer.Write(coins);
            for (int i = 0; i < 7; i++)
                writer.Write(0);
            for (int i = 0; i < 5; i++)
                writer.Write(false);
            writer.Write(hasCup);
            writer.Write(false);
        }
    }

    /// <summary>
    /// FindIndex fills a nine-slot page that holds the gamertag. First throws when the gamertag is
    /// not on that page, so callers either check the Store first or know the entry exists.
    /// </summary>
    static int StoredTrophies(SaveData store, string gamertag)
    {
        SaveSlot[] page = new SaveSlot[9];
        store.FindIndex(0, page, gamertag);
        return page.First(s => s != null && s.GetGamertag() == gamertag).GetTrophies();
    }

    [Fact]
    public void FirstMenuPressLoadsTheWaitingProfileRecordsItsLevelAndSyncs()
    {
        TheGame.MainMenu();
        SignedInGamer gamer = Player;
        PresenceTracker tracker = TheGame.Game.GetTracker();
        int level = 0;
        GameThread.Run(() =>
        {
            // The profile as it stands when signed in during the first seconds: waiting, no sync yet,
            // and a record of today one level above what the Store holds.
            gamer.Tag = StringLookup.Get(-245419011);
            // With the monitor disabled no sync is running, and the test later checks that the
            // press turned it back on.
            tracker.GetMonitor().Enabled = false;
            // One above the Store's count, or 1 when the Store has no entry, so the record's level
            // is the higher of the two.
            level = (tracker.Store.HasValue(0, gamer.Gamertag) ? StoredTrophies(tracker.Store, gamer.Gamertag) : 0) + 1;
            using (IsolatedStorageFile storage = MainGame.GetStorage())
            {
                WriteRecord(storage, DateTime.UtcNow, level);
                // The Store's file is deleted so that the read-back below can pass only if the
                // press wrote it again.
                storage.DeleteFile(PresenceTracker.SaveFileName);
            }
        });

        TheGame.Press(Keys.Enter);

        ProgressRecord record = Assert.IsType<ProgressRecord>(gamer.Tag);
        Assert.Equal(gamer.Gamertag, record.Name);
        Assert.Equal(level, record.Level);
        Assert.Equal(level, GameThread.Run(() => StoredTrophies(tracker.Store, gamer.Gamertag)));
        Assert.True(GameThread.Run(() => tracker.GetMonitor().Enabled));
        Assert.Same(gamer, GameThread.Run(() => tracker.GetMonitor().GetGamer()));
        // The wait lets the sync finish before the file is read.
        Assert.True(TheGame.Until(() => !tracker.GetMonitor().IsSyncing(), 5));

        // The Store was written to its file and reads back with the new level.
        GameThread.Run(() =>
        {
            using (IsolatedStorageFile storage = MainGame.GetStorage())
            using (Stream stream = storage.OpenFile(PresenceTracker.SaveFileName, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(stream))
                Assert.Equal(level, StoredTrophies(new SaveData(reader), gamer.Gamertag));
        });
    }

    [Fact]
    public void SyncSendsTheStoreThroughTheNetworkAndCallsBack()
    {
        TheGame.MainMenu();
        PresenceTracker tracker = TheGame.Game.GetTracker();
        Session session = tracker.GetMonitor();
        bool called = false;
        int count = 0;
        GameThread.Run(() =>
        {
            // Adds a new entry with 3 trophies, so the Store holds something known to look for
            // after the round trip.
            tracker.Store.SaveToSlot(0, new SaveSlot("p7 sync", 3), null);
            count = tracker.Store.GetItemCount(0);
            TheGame.Game.ActivePlayer = PlayerIndex.One;
            // Registering with true starts a sync at once, as the next assert checks, and the
            // callback sets called when it ends.
            session.Register(() => called = true, true);
            Assert.True(session.IsSyncing());
            Assert.Same(Player, session.GetGamer());
        });

        Assert.True(TheGame.Until(() => called, 5));
        GameThread.Run(() =>
        {
            Assert.False(session.IsSyncing());
            // Once the callback has run, the session has stopped syncing and is disabled.
            Assert.False(session.Enabled);
            // What came back over the network was this console's own Store: nothing lost or doubled.
            Assert.Equal(count, tracker.Store.GetItemCount(0));
            Assert.Equal(3, StoredTrophies(tracker.Store, "p7 sync"));
        });
    }

    /// <summary>
    /// Main menu, last entry, then the first entry of the menu it opens.
    /// </summary>
    static LeaderboardScreen OpenLeaderboard()
    {
        TheGame.Press(Keys.Up);
        TheGame.Press(Keys.Enter);
        Assert.True(TheGame.Until(() => TheGame.Active<MainMenu2>(), 5));
        TheGame.Press(Keys.Enter);
        Assert.True(TheGame.Until(() => TheGame.Active<LeaderboardScreen>(), 5));
        return TheGame.Top<LeaderboardScreen>();
    }

    [Fact]
    public void LeaderboardPagesJumpsToTheOwnRowSwitchesViewAndCloses()
    {
        TheGame.Paid(true);
        try
        {
            TheGame.MainMenu();
            SignedInGamer gamer = Player;
            SaveData store = TheGame.Game.GetTracker().Store;
            GameThread.Run(() =>
            {
                // Only a profile without a record is given one, so a record left by an earlier
                // test is kept.
                if (!(gamer.Tag is ProgressRecord))
                    TheGame.Game.GetTracker().HandleNewGamer(gamer);
                // Twenty entries above the profile: it lands on the third page.
                for (int i = 1; i <= 20; i++)
                    store.SaveToSlot(0, new SaveSlot("p7 board " + i, 1000000 + i), null);
            });

            LeaderboardScreen board = OpenLeaderboard();
            Func<string> row = () => GameThread.Run(() => board.GetSelectedEntry().GetText());

            Assert.Equal("Trophies world", board.GetMenuTitle());
            // Entry i holds 1000000 + i trophies, so rank r shows 1000021 - r: rank 1 is 1000020
            // and rank 10 is 1000011.
            Assert.Equal("1 created 1000020 trophies p7 board 20", row());
            // Right moves forward a page of nine, from rank 1 to rank 10.
            TheGame.Press(Keys.Right);
            Assert.StartsWith("10 created 1000011 ", row());
            // Nine Downs from rank 10 pass the page's last row, 18, and reach rank 19, so Down
            // crosses into the next page.
            for (int i = 0; i < 9; i++)
                TheGame.Press(Keys.Down);
            Assert.StartsWith("19 created 1000002 ", row());
            TheGame.Press(Keys.Up);
            Assert.StartsWith("18 created ", row());

            // Reads the profile's own rank from the Store, finding its entry the same way
            // StoredTrophies does.
            int rank = GameThread.Run(() =>
            {
                SaveSlot[] page = new SaveSlot[9];
                store.FindIndex(0, page, gamer.Gamertag);
                return page.First(s => s != null && s.GetGamertag() == gamer.Gamertag).GetRank();
            });
            TheGame.Press(Keys.Left);
            // After Left moves back a page, X jumps to the profile's own row wherever the list is.
            TheGame.Press(Keys.X);
            Assert.StartsWith(rank + " created ", row());
            Assert.EndsWith(" trophies " + gamer.Gamertag, row());

            // Y switches to the view that the Store test shows holds the profile alone, at its
            // rank in the whole list.
            TheGame.Press(Keys.Y);
            Assert.Equal("Trophies today", board.GetMenuTitle());
            Assert.Equal(rank + " created " + StoredTrophies(store, gamer.Gamertag) + " trophies " + gamer.Gamertag, row());

            TheGame.Press(Keys.Escape);
            Assert.True(TheGame.Until(() => TheGame.Top<LeaderboardScreen>() == null, 5));
        }
        finally
        {
            TheGame.Paid(false);
        }
    }

    [Fact]
    public void AnEmptyLeaderboardTakesEveryKeyAndEscapeCloses()
    {
        TheGame.Paid(true);
        TheGame.MainMenu();
        SignedInGamer gamer = Player;
        SaveData store = TheGame.Game.GetTracker().Store;
        try
        {
            GameThread.Run(() =>
            {
                if (!(gamer.Tag is ProgressRecord))
                    TheGame.Game.GetTracker().HandleNewGamer(gamer);
                // ResetPacketState leaves the Store with no rows here, as the null selected entry
                // shows.
                store.ResetPacketState();
            });

            LeaderboardScreen board = OpenLeaderboard();
            Assert.Null(GameThread.Run(() => board.GetSelectedEntry()));
            // Seven presses, with one Y among them, which leaves the title on the today view.
            foreach (Keys key in new[] { Keys.Up, Keys.Left, Keys.Down, Keys.Right, Keys.X, Keys.Y, Keys.Left })
                TheGame.Press(key);
            Assert.Equal("Trophies today", board.GetMenuTitle());

            TheGame.Press(Keys.Escape);
            Assert.True(TheGame.Until(() => TheGame.Top<LeaderboardScreen>() == null, 5));
        }
        finally
        {
            TheGame.Paid(false);
            // Puts the profile's own entry back into the emptied Store at its record's level. The
            // cast depends on the Tag that the try block set up.
            GameThread.Run(() => store.SaveToSlot(0, new SaveSlot(gamer.Gamertag, ((ProgressRecord)gamer.Tag).Level), null));
        }
    }

    [Fact]
    public void AnActiveRecordIsSavedByTheTrackerAndReadsBackTheSameDay()
    {
        TheGame.MainMenu();
        SignedInGamer gamer = Player;
        ProgressRecord record = null;
        GameThread.Run(() =>
        {
            if (!(gamer.Tag is ProgressRecord))
                TheGame.Game.GetTracker().HandleNewGamer(gamer);
            record = (ProgressRecord)gamer.Tag;
            using (IsolatedStorageFile storage = MainGame.GetStorage())
                storage.DeleteFile(RecordFile);
            record.Coins += 3;
            // IsActive marks the record for the tracker, and the wait below expects the tracker to
            // clear it once the record is saved.
            record.HasRibbon = record.IsActive = true;
        });

        Assert.True(TheGame.Until(() => !record.IsActive, 5));
        GameThread.Run(() =>
        {
            using (IsolatedStorageFile storage = MainGame.GetStorage())
            {
                // Passing 0 as the Store's level lets the saved level show through, and a file
                // from the same day reads back as not dirty.
                ProgressRecord read = new ProgressRecord(gamer.Gamertag, 0, storage);
                Assert.False(read.IsDirty);
                Assert.Equal(record.Level, read.Level);
                Assert.Equal(record.Coins, read.Coins);
                Assert.True(read.HasRibbon);
            }
        });
    }

    [Fact]
    public void RecordKeepsTodaysStatsAndGrowsByItsScoreOnALaterDay()
    {
        TheGame.MainMenu();
        GameThread.Run(() =>
        {
            using (IsolatedStorageFile storage = MainGame.GetStorage())
            {
                storage.DeleteFile(RecordFile);
                // With no file, the record starts from the Store's level of 12 and is not dirty.
                ProgressRecord none = new ProgressRecord("p7", 12, storage);
                Assert.False(none.IsDirty);
                Assert.Equal(12, none.Level);

                // Same day: the saved stats and level are kept, the Store's level wins when higher.
                WriteRecord(storage, DateTime.UtcNow, 40, coins: 7, hasCup: true);
                ProgressRecord today = new ProgressRecord("p7", 10, storage);
                Assert.False(today.IsDirty);
                Assert.Equal(40, today.Level);
                Assert.Equal(7, today.Coins);
                Assert.True(today.HasCup);
                // The Store's 60 beats the saved 40.
                Assert.Equal(60, new ProgressRecord("p7", 60, storage).Level);

                // Two days later: dirty, the level grows by the old record's score (10 + 7 + 75),
                // no streak, and the file is rewritten as today's fresh record.
                WriteRecord(storage, DateTime.UtcNow.AddDays(-2), 40, coins: 7, hasCup: true);
                ProgressRecord later = new ProgressRecord("p7", 10, storage);
                Assert.True(later.IsDirty);
                // The saved 40 plus the old record's score of 92 gives 132.
                Assert.Equal(132, later.Level);
                Assert.False(later.HasStreak);
                Assert.Equal(0, later.Coins);
                // Reading again gives 132 and is not dirty, which shows the file was rewritten
                // with today's date and the new level.
                ProgressRecord again = new ProgressRecord("p7", 10, storage);
                Assert.False(again.IsDirty);
                Assert.Equal(132, again.Level);

                // Growth starts from the Store's level when that is higher.
                WriteRecord(storage, DateTime.UtcNow.AddDays(-2), 40, coins: 7, hasCup: true);
                // 100 plus 92 gives 192.
                Assert.Equal(192, new ProgressRecord("p7", 100, storage).Level);

                // The day before: a streak.
                WriteRecord(storage, DateTime.UtcNow.AddDays(-1), 40);
                ProgressRecord streak = new ProgressRecord("p7", 10, storage);
                Assert.True(streak.IsDirty);
                Assert.True(streak.HasStreak);
                // The old record here has no coins and no cup, so its score is the base 10, and 40
                // plus 10 gives 50.
                Assert.Equal(50, streak.Level);
            }
        });
    }

    [Fact]
    public void ComputeScoreCapsEachStat()
    {
        TheGame.MainMenu();
        GameThread.Run(() =>
        {
            ProgressRecord record;
            using (IsolatedStorageFile storage = MainGame.GetStorage())
            {
                storage.DeleteFile(RecordFile);
                record = new ProgressRecord("p7", 0, storage);
            }
            record.Coins = 5; record.Gems = 6; record.Stars = 7; record.Distance = 8; record.Kills = 9;
            record.Upgrades = 2; record.Quests = 3; record.Badges = 4;
            // Below every cap, each stat counts as written, with upgrades worth 9 each, quests 10
            // and badges 15. The total is 10 + 35 + 18 + 30 + 60 = 153.
            Assert.Equal(10 + 5 + 6 + 7 + 8 + 9 + 2 * 9 + 3 * 10 + 4 * 15, ProgressRecord.ComputeScore(record));

            record.Coins = 999; record.Gems = 999; record.Stars = 999; record.Distance = 999; record.Kills = 999;
            record.Upgrades = 99; record.Quests = 99; record.Badges = 99;
            record.HasMedal = record.HasRibbon = record.HasTrophy = record.HasCrown = record.HasBanner = record.HasCup = record.HasStreak = true;
            // With every stat at 999 or 99 the caps apply: 200 for coins and gems, 100 for stars
            // and kills, 300 for distance, 90 for upgrades, 50 for quests and 75 for badges. Each
            // of the seven flags then adds its own fixed amount.
            Assert.Equal(10 + 200 + 200 + 100 + 300 + 100 + 90 + 50 + 75 + 30 + 10 + 10 + 20 + 50 + 75 + 25, ProgressRecord.ComputeScore(record));
        });
    }

    /// <summary>
    /// The arguments alternate gamertag and trophies, and every entry goes into list 0. maxCount
    /// bounds the list, as the twelve-entry test shows.
    /// </summary>
    static SaveData Filled(int maxCount, params object[] entries)
    {
        SaveData data = new SaveData(1, maxCount);
        for (int i = 0; i < entries.Length; i += 2)
            data.SaveToSlot(0, new SaveSlot((string)entries[i], (int)entries[i + 1]), null);
        return data;
    }

    /// <summary>
    /// SetValues fills the nine slots of the given page. Empty slots are skipped, and each entry
    /// prints as rank:gamertag=trophies.
    /// </summary>
    static string Page(SaveData data, int page)
    {
        SaveSlot[] slots = new SaveSlot[9];
        data.SetValues(0, page, slots);
        return string.Join(" ", slots.Where(s => s != null).Select(s => s.GetRank() + ":" + s.GetGamertag() + "=" + s.GetTrophies()));
    }

    [Fact]
    public void StoreListSortsByTrophiesPagesByNineAndFindsTheOwnPage()
    {
        string gamertag = Player.Gamertag;
        SaveData data = Filled(12, "a", 5, "b", 9, "c", 7, "b", 3, "a", 8, "d", 7);
        // A worse entry is ignored, a better one replaces, equal trophies keep the first in front.
        Assert.Equal("1:b=9 2:a=8 3:c=7 4:d=7", Page(data, 0));

        // Ten entries of 100 to 109 bring the count to 14 against a cap of 12, so c and d, with 7
        // each, fall off. low, with 1, is not taken.
        for (int i = 0; i < 10; i++)
            data.SaveToSlot(0, new SaveSlot("n" + i, 100 + i), null);
        data.SaveToSlot(0, new SaveSlot("low", 1), null);
        // At most twelve: the lowest fall off, and a new lowest is not taken.
        Assert.Equal(12, data.GetItemCount(0));
        Assert.Equal("1:n9=109 2:n8=108 3:n7=107 4:n6=106 5:n5=105 6:n4=104 7:n3=103 8:n2=102 9:n1=101", Page(data, 0));
        Assert.Equal("10:n0=100 11:b=9 12:a=8", Page(data, 1));

        SaveSlot[] slots = new SaveSlot[9];
        // FindIndex returns the page that holds the name: a, at rank 12, is on page 1 in the third
        // slot. An unknown name gives page 0, filled from rank 1.
        Assert.Equal(1, data.FindIndex(0, slots, "a"));
        Assert.Equal("a", slots[2].GetGamertag());
        Assert.Equal(0, data.FindIndex(0, slots, "nobody"));
        Assert.Equal("n9", slots[0].GetGamertag());

        // The gamer-and-friends view (the profile has no friends) holds the profile alone, ranked in the whole list.
        Assert.Equal(0, data.GetItemCountForGamer(0, Player));
        // With 50 trophies the profile ranks 11th, after n9 down to n0 and ahead of b, and the cap
        // drops a.
        data.SaveToSlot(0, new SaveSlot(gamertag, 50), null);
        Assert.Equal(1, data.GetItemCountForGamer(0, Player));
        Assert.Equal(0, data.FindIndexForGamer(0, slots, Player));
        Assert.Equal(gamertag, slots[0].GetGamertag());
        Assert.Equal(11, slots[0].GetRank());
        Assert.Null(slots[1]);
        data.SetValuesForGamer(0, 0, slots, Player);
        Assert.Equal(gamertag, slots[0].GetGamertag());

        // Saved and read back, the list is the same.
        MemoryStream file = new MemoryStream();
        data.WriteTo(new BinaryWriter(file));
        file.Position = 0;
        SaveData read = new SaveData(new BinaryReader(file));
        Assert.Equal(Page(data, 0) + Page(data, 1), Page(read, 0) + Page(read, 1));
    }

    [Fact]
    public void StoreIgnoresAnUpdateForAListItDoesNotHave()
    {
        SaveData received = Filled(100, "a", 6, "x", 1);
        NetworkSession network = new NetworkSession();
        PacketWriter writer = new PacketWriter();
        PacketReader reader = new PacketReader();
        // The packet is written with one writer and moved into the reader by SendData and
        // ReceiveData on a new session.
        writer.Write((byte)0);
        writer.Write((byte)3);
        writer.Write("y");
        writer.Write(50);
        network.SendData(writer);
        network.ReceiveData(reader);
        Assert.False(received.ReceivePacket(reader));
        Assert.Equal(2, received.GetItemCount(0));
    }

    [Fact]
    public void GameOverTrophiesFollowTheThresholdsOfThePlayerCount()
    {
        TheGame.MainMenu();
        SignedInGamer gamer = Player;
        PresenceTracker tracker = TheGame.Game.GetTracker();
        GameThread.Run(() =>
        {
            // The gamer's Tag is restored afterwards, since the test swaps in a fresh record.
            object old = gamer.Tag;
            try
            {
                ProgressRecord record;
                using (IsolatedStorageFile storage = MainGame.GetStorage())
                {
                    storage.DeleteFile(RecordFile);
                    record = new ProgressRecord(gamer.Gamertag, 0, storage);
                }
                gamer.Tag = record;

                // Three players, each fast (10 points a place): small limits 4, 8, 14, 20.
                int[] fast = { 100, 100, 100 };
                // Each fast call adds 10 a player to Distance, so 3 players give 30 and five calls
                // give 150.
                tracker.QueueScoreMessages(4, fast);
                Assert.Equal(30, record.Distance);
                Assert.False(record.HasCrown || record.HasBanner || record.HasCup);
                Assert.Equal(0, record.Kills);
                tracker.QueueScoreMessages(8, fast);
                // As the asserts show, reaching the second limit sets HasCrown and IsActive, the
                // third sets HasBanner and the fourth sets HasCup, while the first limit sets none
                // of these. A call with 9 rounds matches no limit and only adds points.
                Assert.True(record.HasCrown && record.IsActive);
                Assert.False(record.HasBanner);
                tracker.QueueScoreMessages(14, fast);
                Assert.True(record.HasBanner);
                Assert.False(record.HasCup);
                tracker.QueueScoreMessages(20, fast);
                Assert.True(record.HasCup);
                tracker.QueueScoreMessages(9, fast);
                Assert.Equal(150, record.Distance);

                // Seven slow players: medium limits 3, 5, 7, 10, no place points, a group bonus of 20.
                record.HasCrown = record.HasBanner = false;
                int[] slow = Enumerable.Repeat(7000, 7).ToArray();
                tracker.QueueScoreMessages(5, slow);
                Assert.True(record.HasCrown);
                Assert.False(record.HasBanner);
                Assert.Equal(150, record.Distance);
                // Slow players add no Distance, and the group bonus goes to Kills: 20 for seven
                // players.
                Assert.Equal(20, record.Kills);

                // Sixteen players: large limits 1, 2, 3, 4 and a bonus of 30.
                record.HasCrown = false;
                // Three rounds is the third large limit, so it sets the banner but not the crown,
                // and Kills grows by 30 to 50.
                tracker.QueueScoreMessages(3, Enumerable.Repeat(7000, 16).ToArray());
                Assert.True(record.HasBanner);
                Assert.False(record.HasCrown);
                Assert.Equal(50, record.Kills);
            }
            finally
            {
                gamer.Tag = old;
            }
        });
    }
}
