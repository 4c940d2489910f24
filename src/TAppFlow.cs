/// <summary>
/// Where the game is: the map, the riddle screen or a level of one mode.
/// </summary>
public enum TAppFlow
{
    None,
    Map,
    RiddleScreen,
    GameMode_Normal,
    GameMode_Challenge,
    GameMode_Riddle,
}
