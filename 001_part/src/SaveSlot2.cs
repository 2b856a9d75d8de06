/*
 * One list of SaveSlot entries, sorted by trophies (best first), one entry per gamertag and at most
 * maxCount entries. Pages are as long as the array given to fill; the gamer-and-friends view holds
 * only the entries of a gamer and the gamer's friends. Saved as maxCount, the entry count and each
 * entry's gamertag and trophies; sent one entry per packet as type 0, the list's index, gamertag
 * and trophies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

sealed class SaveSlot2
{
    private readonly int maxCount;
    private readonly List<SaveSlot> entries = new List<SaveSlot>();

    public SaveSlot2(int maxCount)
    {
        this.maxCount = maxCount;
    }

    public SaveSlot2(BinaryReader reader)
    {
        maxCount = reader.ReadInt32();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string gamertag = reader.ReadString();
            Add(new SaveSlot(gamertag, reader.ReadInt32()));
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(maxCount);
        writer.Write(entries.Count);
        foreach (SaveSlot entry in entries)
        {
            writer.Write(entry.GetGamertag());
            writer.Write(entry.GetTrophies());
        }
    }

    public bool Contains(string gamertag)
    {
        return entries.Exists(entry => entry.GetGamertag() == gamertag);
    }

    /// <summary>
    /// Adds the entry, or replaces the gamertag's entry when it has more trophies. Returns whether
    /// the list changed.
    /// </summary>
    public bool Add(SaveSlot entry)
    {
        SaveSlot old = entries.Find(e => e.GetGamertag() == entry.GetGamertag());
        if (old != null)
        {
            if (entry.GetTrophies() <= old.GetTrophies())
                return false;
            entries.Remove(old);
        }

        // Binary search for the first entry with fewer trophies; equal entries keep their place.
        int low = 0;
        int high = entries.Count;
        while (low < high)
        {
            int middle = (low + high) / 2;
            if (entries[middle].GetTrophies() >= entry.GetTrophies())
                low = middle + 1;
            else
                high = middle;
        }

        if (low >= maxCount)
            return false;

        entries.Insert(low, entry);
        if (entries.Count > maxCount)
            entries.RemoveAt(maxCount);
        return true;
    }

    public int Count()
    {
        return entries.Count;
    }

    public int Count(SignedInGamer gamer)
    {
        return GamerView(gamer).Count;
    }

    public void FillPage(int page, SaveSlot[] names)
    {
        FillPage(entries, page, names);
    }

    public void FillPage(int page, SaveSlot[] names, SignedInGamer gamer)
    {
        FillPage(GamerView(gamer), page, names);
    }

    /// <summary>
    /// Fills the page holding the gamertag (the first page when it is not in the list) and returns
    /// its number.
    /// </summary>
    public int FillPageHolding(SaveSlot[] names, string gamertag)
    {
        return FillPageHolding(entries, names, gamertag);
    }

    public int FillPageHolding(SaveSlot[] names, SignedInGamer gamer)
    {
        return FillPageHolding(GamerView(gamer), names, gamer.Gamertag);
    }

    public void ResetPacketState()
    {
        entries.Clear();
    }

    /// <summary>
    /// Writes the entry at achievementIndex and returns the index to go on from, or -1 when the
    /// list has no entry left to send.
    /// </summary>
    public int WriteEntry(PacketWriter writer, int gamerIndex, int achievementIndex)
    {
        if (achievementIndex >= entries.Count)
            return -1;

        SaveSlot entry = entries[achievementIndex];
        writer.Write((byte)0);
        writer.Write((byte)gamerIndex);
        writer.Write(entry.GetGamertag());
        writer.Write(entry.GetTrophies());
        return achievementIndex + 1;
    }

    /// <summary>
    /// Reads an entry sent by WriteEntry (after its type and list index) and adds it. Returns
    /// whether the list changed.
    /// </summary>
    public bool HandlePacket(PacketReader reader)
    {
        string gamertag = reader.ReadString();
        return Add(new SaveSlot(gamertag, reader.ReadInt32()));
    }

    private List<SaveSlot> GamerView(SignedInGamer gamer)
    {
        List<string> gamertags = new List<string>();
        gamertags.Add(gamer.Gamertag);
        foreach (FriendGamer friend in gamer.GetFriends())
            gamertags.Add(friend.Gamertag);
        return entries.FindAll(entry => gamertags.Contains(entry.GetGamertag()));
    }

    private int FillPageHolding(List<SaveSlot> view, SaveSlot[] names, string gamertag)
    {
        int index = view.FindIndex(entry => entry.GetGamertag() == gamertag);
        int page = Math.Max(0, index) / names.Length;
        FillPage(view, page, names);
        return page;
    }

    private void FillPage(List<SaveSlot> view, int page, SaveSlot[] names)
    {
        for (int i = 0; i < names.Length; i++)
        {
            int index = page * names.Length + i;
            names[i] = index < view.Count ? view[index] : null;
            // The rank is the place in the whole list, also in the gamer-and-friends view.
            if (names[i] != null)
                names[i].SetRank(entries.IndexOf(names[i]) + 1);
        }
    }
}
