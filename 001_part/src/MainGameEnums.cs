/// <summary>
/// The three rows MainGame draws behind the main menu, one texture each (rowTextures).
/// </summary>
internal enum MenuRow
{
	Top = 0,
	Middle = 1,
	Bottom = 2
}
