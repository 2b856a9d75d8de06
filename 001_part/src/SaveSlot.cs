/*
 * One entry of a SaveSlot2 list: a gamertag, its trophies, and its rank in the list when a page
 * holding it was last filled.
 */
public sealed class SaveSlot
{
    private readonly string gamertag;
    private readonly int trophies;
    private int rank;

    public SaveSlot(string gamertag, int trophies)
    {
        this.gamertag = gamertag;
        this.trophies = trophies;
    }

    public string GetGamertag()
    {
        return gamertag;
    }

    public int GetTrophies()
    {
        return trophies;
    }

    public int GetRank()
    {
        return rank;
    }

    internal void SetRank(int value)
    {
        rank = value;
    }
}
