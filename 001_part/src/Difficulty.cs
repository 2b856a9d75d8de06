/// <summary>
/// Enumerates difficulty values, with None as zero.
/// </summary>
internal enum Difficulty
{
    None = 0,
    Drinkards_Theme = 1,
    New_Drinkards = 2
}
