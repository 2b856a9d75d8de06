/*
 * Holds one SaveSlot2 per gamer, answers progress queries, and persists all slots to a single
 * isolated-storage file. Data is stored as an Int32 slot count followed by each slot's own data,
 * which the BinaryReader constructor reads back. For network sync, SendPacket streams the slots
 * over several calls using a saved cursor, ending with a byte 85, and ReceivePacket applies type-0
 * updates and marks the data dirty for FlushIfDirty. saveLock guards the slots during writes,
 * resets and incoming updates.
 */
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

public sealed class SaveData : ISaveable
{
    /// <summary>
    /// One slot per gamer, indexed by the gamerIndex arguments below.
    /// </summary>
    SaveSlot2[] ags;
    private bool needSave = false;
    /// <summary>
    /// currentGamer and currentAchievement are SendPacket's cursor, kept between calls and cleared
    /// by ResetState.
    /// </summary>
    private int currentGamer;
    private int currentAchievement;
    private readonly object saveLock = new object();

    public SaveData(int numGamers, int numAchievements)
    {
        ags = new SaveSlot2[numGamers];
        for (int i = 0; i < numGamers; i++)
        {
            ags[i] = new SaveSlot2(numAchievements);
        }
    }

    public SaveData(BinaryReader reader)
    {
        // Reads the count written first by WriteTo, then each slot in order.
        int numGamers = reader.ReadInt32();
        ags = new SaveSlot2[numGamers];
        for (int i = 0; i < numGamers; i++)
        {
            ags[i] = new SaveSlot2(reader);
        }
    }

    public bool HasValue(int gamerIndex, string name)
    {
        return ags[gamerIndex].Contains(name);
    }

    public void SetValues(int gamerIndex, int achievement, SaveSlot[] achievements)
    {
        ags[gamerIndex].FillPage(achievement, achievements);
    }

    public void SetValuesForGamer(int gamerIndex, int achievement, SaveSlot[] achievements, SignedInGamer sigin)
    {
        ags[gamerIndex].FillPage(achievement, achievements, sigin);
    }

    public int FindIndex(int gamerIndex, SaveSlot[] names, string sigin)
    {
        return ags[gamerIndex].FillPageHolding(names, sigin);
    }

    public int FindIndexForGamer(int gamerIndex, SaveSlot[] names, SignedInGamer sigin)
    {
        return ags[gamerIndex].FillPageHolding(names, sigin);
    }

    public void WriteTo(BinaryWriter writer)
    {
        lock (saveLock)
        {
            writer.Write(ags.Length);
            foreach (SaveSlot2 ag in ags)
                ag.Save(writer);
        }
    }

    public void SaveToSlot(int gamerIndex, SaveSlot achievement, Session profile)
    {
        lock (saveLock)
        {
            // A save and a NewAchievement notice happen only when Add changes the slot's list and
            // a session is given.
            if (ags[gamerIndex].Add(achievement) && profile != null)
            {
                using (IsolatedStorageFile storage = MainGame.GetStorage())
                {
                    // FileMode.Create replaces any earlier save file completely.
                    using (IsolatedStorageFileStream stream = storage.OpenFile(PresenceTracker.SaveFileName, FileMode.Create))
                    {
                        using (BinaryWriter writer = new BinaryWriter(stream))
                        {
                            // WriteTo takes saveLock again, which is allowed because lock can be
                            // re-entered on the same thread.
                            WriteTo(writer);
                        }
                    }
                }

                profile.NewAchievement();
            }
        }
    }

    #region ISaveable Members

    public int GetSizeInBytes()
    {
        return 1;
    }

    public int GetSlotCount()
    {
        return ags.Length;
    }

    public int GetItemCount(int index)
    {
        return ags[index].Count();
    }

    public int GetItemCountForGamer(int index, SignedInGamer sigin)
    {
        return ags[index].Count(sigin);
    }

    public void ResetPacketState()
    {
        // Clearing the flag means updates received before this call are not written by a later
        // FlushIfDirty.
        needSave = false;
        lock (saveLock)
        {
            // reset
            foreach (SaveSlot2 ag in ags)
            {
                ag.ResetPacketState();
            }
        }
    }

    public void FlushIfDirty()
    {
        lock (saveLock)
        {
            if (needSave)
            {
                using (IsolatedStorageFile storage = MainGame.GetStorage())
                {
                    using (IsolatedStorageFileStream stream = storage.OpenFile(PresenceTracker.SaveFileName, FileMode.Create))
                    {
                        using (BinaryWriter writer = new BinaryWriter(stream))
                        {
                            WriteTo(writer);
                        }
                    }
                }
                // Cleared only after the write finishes, so if it throws the data stays marked dirty.
                needSave = false;
            }
        }
    }

    public void ResetState(int unused)
    {
        currentGamer = 0;
        currentAchievement = 0;
    }

    public bool ReceivePacket(PacketReader reader)
    {
        byte messageType = reader.ReadByte();
        switch (messageType)
        {
            case 0:
                // The byte is checked against the slot count, and an index outside it is ignored.
                int gamerIndex = reader.ReadByte();
                if (gamerIndex >= 0 && gamerIndex < ags.Length)
                {
                    lock (saveLock)
                    {
                        // OR keeps the flag set when any earlier update already changed data.
                        needSave |= ags[gamerIndex].HandlePacket(reader);
                    }
                }
                break;
            // 85 is the end marker written by SendPacket.
            case 85:
                return true;
        }
        return false;
    }

    public bool SendPacket(PacketWriter writer)
    {
        while (true)
        {
            SaveSlot2 ag = ags[currentGamer];
            // WriteEntry returns the next achievement index to resume from, or -1 once this
            // gamer has nothing left. For example, with two gamers, gamer 1 returning -1 moves
            // currentGamer to 2, ends the loop, and writes the 85 marker.
            currentAchievement = ag.WriteEntry(writer, currentGamer, currentAchievement);
            if (currentAchievement > -1)
            {
                return false;
            }

            currentGamer = currentGamer + 1;
            if (currentGamer >= ags.Length)
            {
                break;
            }

            currentAchievement = 0;
        }

        // After this, currentGamer equals ags.Length, so ResetState must run before the next send
        // pass.
        writer.Write((byte)85);
        return true;
    }
    #endregion
}
