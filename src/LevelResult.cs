/// <summary>
/// Outcome of a finite level; TOTAL means no result yet.
/// </summary>
public enum LevelResult
{
    SUCCESS,
    FAIL,
    TOTAL
}
