/*
 * The enums the screens, menus and minigames share.
 */

/// <summary>
/// A screen's place in its transition. The code compares TransitionOn with 0.
/// </summary>
public enum GameState { TransitionOn = 0, Active, TransitionOff, Hidden }

/// <summary>
/// What MainGame draws behind the screens.
/// </summary>
public enum GameState2 { Opening, MainMenu, GameMenu }

public enum TextAlign { Left, Right, Center }
