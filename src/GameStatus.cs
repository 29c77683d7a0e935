/// <summary>
/// A two-state switch: Off or On.
/// </summary>
public enum GameStatus
{
    Off,
    On
}
