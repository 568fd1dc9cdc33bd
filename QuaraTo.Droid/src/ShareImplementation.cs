using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace QuaraTo.Droid
{
    /// <summary>
    /// Shares through the phone's share sheet: one text of the description, the two lines, the
    /// rating and the address, with the picture's address when it has one.
    /// </summary>
    public class ShareImplementation : IShare
    {
        /// <summary>
        /// Starts the share sheet and completes tcs with true once the share is handed over.
        /// </summary>
        public Task ShareAsync(string url, ImageSource image, string description, string line1, string line2, string ratingText, TaskCompletionSource<bool> tcs)
        {
            var text = string.Join("\n", new[] { line1, line2, ratingText, url }.Where(s => !string.IsNullOrEmpty(s)));
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, description);
            intent.PutExtra(Intent.ExtraText, text);
            if (image is UriImageSource uriImage)
            {
                intent.PutExtra(Intent.ExtraStream, uriImage.Uri.ToString());
            }
            else if (image is FileImageSource fileImage)
            {
                intent.PutExtra(Intent.ExtraStream, fileImage.File);
            }
            CrossCurrentActivity.Current.Activity.StartActivity(Intent.CreateChooser(intent, "Share"));
            tcs?.TrySetResult(true);
            return Task.CompletedTask;
        }
    }
}
