/// <summary>
/// Keys into MainGame.SoundEffects, each one of MainGame.SoundNames.
/// </summary>
static class SoundBankEntries
{
	public static readonly string SoundBankBeep = StringLookup.Get(-245416260);
	public static readonly string SoundBankPang = StringLookup.Get(-245418634);
	public static readonly string SoundBankPong1 = StringLookup.Get(-245418180);
}
