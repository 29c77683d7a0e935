/// <summary>
/// Lists three ad kinds: BetweenLevels, Hint and Life.
/// </summary>
public enum AdType
{
    BetweenLevels,
    Hint,
    Life
}
