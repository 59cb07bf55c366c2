/// <summary>
/// Holds one shared string constant, LEVEL, whose value is "Level".
/// </summary>
public class BusDefines 
{
    public const string LEVEL = "Level";
}
