/*
 * Lets a caller give an image provider the URL it should display.
 */
namespace QuaraTo
{
    public interface IFastImageProvider
    {
        void SetImageUrl(string imageUrl);
    }
}
