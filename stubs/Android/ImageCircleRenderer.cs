// Stands in for the ImageCircle plugin's Android renderer start (ImageCircleRenderer.Init).
namespace ImageCircle.Forms.Plugin.Droid
{
    /// <summary>
    /// The renderer of circle images.
    /// </summary>
    public class ImageCircleRenderer
    {
        /// <summary>Registers the renderer.</summary>
        public static void Init()
        {
        }
    }
}
