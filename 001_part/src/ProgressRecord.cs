/*
 * Holds one player's trophy counters and flags for the current game day and stores them in a
 * per-user file in isolated storage. The public constructor reads that file. If the saved day is
 * still today, it resumes the saved counters; otherwise it starts fresh, banks the old day's score
 * into Level and rewrites the file. Days are measured in UTC shifted back fifteen hours. Save and
 * the private reading constructor share one binary layout and must change together.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;
using System.IO;

sealed class ProgressRecord
{
    public readonly string Name;
    public readonly int Level;
    public readonly bool IsDirty;
    public bool IsActive;

    private DateTime lastTimeTrophyCollected = DateTime.MinValue;

    public int Coins;
    public int Gems;
    public int Upgrades;
    public int Distance;
    public int Kills;
    public int Stars;
    public int Quests;
    public int Badges;

    public bool HasMedal;
    public bool HasRibbon;
    public bool HasTrophy;
    public bool HasCrown;
    public bool HasBanner;
    public bool HasCup;
    public bool HasStreak;

    /// <summary>
    /// Level ends as the larger of highscore and the saved total. Any error while reading counts as
    /// no saved file, which leaves all counters at zero.
    /// </summary>
    public ProgressRecord(string user, int highscore, IsolatedStorageFile isolatedStorage)
    {
        string path = string.Format(PresenceTracker.GamerFileFormat, user);
        int trophyCount = 0;
        if (isolatedStorage.FileExists(path))
        {
            DateTime timeNow = DateTime.Now.ToUniversalTime();
            DateTime timeOfPlay = DateTime.Now.ToUniversalTime();
            ProgressRecord readData = null;
            try
            {
                using (var stream = isolatedStorage.OpenFile(path, FileMode.Open))
                {
                    using (var reader = new BinaryReader(stream))
                        readData = new ProgressRecord(user, reader, out timeOfPlay);
                }
            }
            catch (Exception)
            {
                readData = null;
            }

            if (readData != null)
            {
                // Both times are shifted back fifteen hours before taking the date, so a day runs
                // from 15:00 UTC to 15:00 UTC; a save at 14:00 UTC counts as the day before.
                if ((timeOfPlay - timeOfYearRestart).Date >= (timeNow - timeOfYearRestart).Date)
                {
                    IsDirty = false;
                    CopyStatsFrom(readData, out trophyCount);
                }
                else
                {
                    IsDirty = true;
                    // New day: the counters stay at zero and the old day's score is added to the
                    // banked level. For example, saved Level 100 with a score of 300 and highscore
                    // 50 gives 400.
                    trophyCount = Math.Max(highscore, readData.Level) + ComputeScore(readData);
                    // A streak is set only when the saved day was exactly the day before today.
                    if ((timeOfPlay - timeOfYearRestart).Date == (timeNow - timeOfYearRestart).Date.AddDays(-1))
                        HasStreak = true;
                }
            }
        }

        Level = Math.Max(highscore, trophyCount);
        Name = user;
        // The file is written only when the banked total exceeds highscore; in the example above
        // 400 > 50, so the file is rewritten.
        IsDirty = IsDirty && Level > highscore;

        if (IsDirty == true)
        {
            using (var stream = isolatedStorage.OpenFile(path, FileMode.Create))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    Save(writer);
                }
            }
        }
    }

    /// <summary>
    /// Subtracting this moves the start of each counted day to 15:00 UTC.
    /// </summary>
    private static readonly TimeSpan timeOfYearRestart = TimeSpan.FromHours(3 * 5);

    /// <summary>
    /// Reads in Save's order: the save time's ticks as an Int64, Level and eight counters as Int32,
    /// then seven flags as booleans.
    /// </summary>
    private ProgressRecord(string user, BinaryReader reader, out DateTime timeOfPlay)
    {
        this.Name = user;
        timeOfPlay = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
        Level = reader.ReadInt32();
        Coins = reader.ReadInt32();
        Gems = reader.ReadInt32();
        Upgrades = reader.ReadInt32();
        Distance = reader.ReadInt32();
        Kills = reader.ReadInt32();
        Stars = reader.ReadInt32();
        Quests = reader.ReadInt32();
        Badges = reader.ReadInt32();
        HasMedal = reader.ReadBoolean();
        HasRibbon = reader.ReadBoolean();
        HasTrophy = reader.ReadBoolean();
        HasCrown = reader.ReadBoolean();
        HasBanner = reader.ReadBoolean();
        HasCup = reader.ReadBoolean();
        HasStreak = reader.ReadBoolean();
    }

    public void Save(BinaryWriter s)
    {
        // Stamps the file with the current UTC time, which the reader returns as the time of play.
        DateTime date = lastTimeTrophyCollected = DateTime.Now.ToUniversalTime();
        s.Write(date.Ticks);
        s.Write(Level);
        s.Write(Coins);
        s.Write(Gems);
        s.Write(Upgrades);
        s.Write(Distance);
        s.Write(Kills);
        s.Write(Stars);
        s.Write(Quests);
        s.Write(Badges);
        s.Write(HasMedal);
        s.Write(HasRibbon);
        s.Write(HasTrophy);
        s.Write(HasCrown);
        s.Write(HasBanner);
        s.Write(HasCup);
        s.Write(HasStreak);
    }

    /// <summary>
    /// Level is readonly and can only be set in a constructor, so the saved level is handed back
    /// through commonValue instead.
    /// </summary>
    private void CopyStatsFrom(ProgressRecord data, out int commonValue)
    {
        commonValue = data.Level;
        Coins = data.Coins;
        Gems = data.Gems;
        Upgrades = data.Upgrades;
        Distance = data.Distance;
        HasMedal = data.HasMedal;
        Quests = data.Quests;
        Kills = data.Kills;
        Badges = data.Badges;
        HasRibbon = data.HasRibbon;
        HasTrophy = data.HasTrophy;
        HasCrown = data.HasCrown;
        HasBanner = data.HasBanner;
        HasCup = data.HasCup;
        HasStreak = data.HasStreak;
        Stars = data.Stars;
    }

    /// <summary>
    /// Day number under the same fifteen-hour shift; for example, 10:00 UTC gets the previous day's
    /// number.
    /// </summary>
    public static int DayOfYearOf(DateTime dateTime)
    {
        return (dateTime - timeOfYearRestart).DayOfYear;
    }

    /// <summary>
    /// A base of 10 plus capped counters and fixed flag bonuses. Upgrades, quests and badges are
    /// capped at 10, 5 and 5 and weighted 9, 10 and 15. The largest possible total is 1345.
    /// </summary>
    public static int ComputeScore(ProgressRecord data)
    {
        int trophys = 10;
        trophys += Math.Min(data.Coins, 200);
        trophys += Math.Min(data.Gems, 200);
        trophys += Math.Min(data.Stars, 100);
        trophys += Math.Min(data.Distance, 300);
        trophys += Math.Min(data.Kills, 100);
        trophys += Math.Min(10, data.Upgrades) * 9;
        trophys += Math.Min(5, data.Quests) * 10;
        trophys += Math.Min(5, data.Badges) * 15;
        if (data.HasMedal == true)
            trophys += 30;
        if (data.HasRibbon == true)
            trophys += 10;
        if (data.HasTrophy == true)
            trophys += 10;
        if (data.HasCrown == true)
            trophys += 20;
        if (data.HasBanner == true)
            trophys += 50;
        if (data.HasCup == true)
            trophys += 75;
        if (data.HasStreak == true)
            trophys += 25;
        return trophys;
    }
}
