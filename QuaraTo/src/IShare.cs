/*
 * Shares a URL with an image and text lines; a TaskCompletionSource<bool> lets the implementation
 * signal completion.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo
{
    public interface IShare
    {
        Task ShareAsync(string url, ImageSource image, string description, string line1, string line2, string ratingText, TaskCompletionSource<bool> tcs);
    }
}
