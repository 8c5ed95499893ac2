// Stand-in for Unity's standard assets (image effects), which Projectile.cs imports and uses nothing of:
// Unity cannot be had here. The namespace needs a type to exist.
namespace UnityStandardAssets.ImageEffects
{
    internal static class ImageEffects { }
}
