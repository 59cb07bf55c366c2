/// <summary>
/// Index into SlowMoControl's standard effects.
/// </summary>
public enum SlowMoDefines
{
    PRIZE
}
