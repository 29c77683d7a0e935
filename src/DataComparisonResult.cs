/// <summary>
/// Outcomes of a data comparison: Identical, LocalBetter, CloudBetter or ResultBetter.
/// </summary>
public enum DataComparisonResult
{
    Identical,
    LocalBetter,
    CloudBetter,
    ResultBetter
}
