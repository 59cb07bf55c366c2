/// <summary>
/// Music track names; Game plays AMBIENT one second after startup.
/// </summary>
public class SongDefines
{
    public const string MAIN = "songMain";
    public const string AMBIENT = "songAmbient";
    public const string PACHINKO = "songPachinko";
}
