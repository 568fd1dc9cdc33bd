using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo.Droid
{
    /// <summary>
    /// Downloads pictures, keeping the bytes of the last one.
    /// </summary>
    public class ImageHelperImplemenation : IImageHelper
    {
        static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The bytes of the last picture downloaded, or null.
        /// </summary>
        public byte[] ImageStream { get; private set; }

        /// <summary>
        /// Downloads the picture at url and returns it as an image source; a failed download
        /// throws.
        /// </summary>
        public async Task<ImageSource> GetImageAsync(string url)
        {
            var bytes = await Client.GetByteArrayAsync(url);
            ImageStream = bytes;
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }
    }
}
