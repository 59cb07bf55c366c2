/// <summary>
/// String identifiers for store SKUs; Game.SKU returns ANDROID_GOOGLE.
/// </summary>
public class SKUDefines 
{
    public const string IOS = "ios";
    public const string ANDROID_GOOGLE = "google";
    public const string PC = "pc";
    public const string WIN8 = "win8";
}
