/// <summary>
/// The steps of RoundScreen (Intro to Results) and of FlowController (Intro, PickQuestion,
/// ShowQuestion, Finished).
/// </summary>
internal enum RoundStep
{
	Intro = 0,
	PlayerIntro,
	Question,
	Announce,
	Play,
	Score,
	NextTurn,
	BonusIntro,
	Results,
	PickQuestion,
	ShowQuestion,
	Finished
}

/// <summary>
/// The flare pushing a GameplayScreen bat, None when there is none.
/// </summary>
internal enum BatState
{
	None = 0,
	Up,
	Down,
	Back,
	Forward
}

/// <summary>
/// The drift of a CountdownScreen racer, None when it stands still.
/// </summary>
internal enum DriftDirection
{
	None = 0,
	Up,
	Down,
	Left,
	Right
}
