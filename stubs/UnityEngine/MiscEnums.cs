// Stands in for Unity's engine: the enums the game's scripts name.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum TextAnchor
    {
        MiddleCenter = 4,
        MiddleRight = 5
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope
    {
        Today,
        Week,
        AllTime
    }

    public enum UserScope
    {
        Global,
        FriendsOnly
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Placeholder so the namespace exists.
    public static class GameCenterPlatform
    {
    }
}

namespace UnityEngine.Assertions
{
    // Placeholder so the namespace exists.
    public static class Assert
    {
    }
}
