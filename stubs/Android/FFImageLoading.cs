// Stand-in for the FFImageLoading package's Android platform namespace, which the package registry
// does not serve: the renderer file imports it and calls none of it.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
    }
}
