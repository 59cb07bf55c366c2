// Stands in for DOTween's DG.Tweening.Plugins.Core.PathCore namespace, which the game only imports.
namespace DG.Tweening.Plugins.Core.PathCore
{
    internal class PathPlaceholder
    {
    }
}
