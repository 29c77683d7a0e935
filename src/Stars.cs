/// <summary>
/// Star rating of a level, with NotPassed separate from a zero-star pass.
/// </summary>
public enum Stars {
    NotPassed,
    Zero,
    One,
    Two,
    Three
}
