/*
 * Contracts for loading an image from a URL along with its bytes, and for resizing image bytes
 * with optional orientation fixing.
 */
using System.Threading.Tasks;
using Xamarin.Forms;


namespace QuaraTo
{
    public interface IImageHelper
    {
        byte[] ImageStream { get; }
        Task<ImageSource> GetImageAsync(string url);
    }

    public interface IImageResize
    {
        byte[] ResizeImage(byte[] imageData, string imagePath, bool fixOrientation, int width, int height);
    }
}
