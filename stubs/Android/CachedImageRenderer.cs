// Stands in for FFImageLoading's Android renderer start (CachedImageRenderer.Init).
namespace FFImageLoading.Forms.Platform
{
    /// <summary>
    /// The renderer of CachedImage.
    /// </summary>
    public class CachedImageRenderer
    {
        /// <summary>Registers the renderer; enableFastRenderer picks the fast one.</summary>
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
