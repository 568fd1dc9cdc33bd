// Stands in for Acr.UserDialogs' Android start (UserDialogs.Init); dialogs themselves go through
// the host's alerts.
namespace Acr.UserDialogs
{
    /// <summary>
    /// The dialogs service.
    /// </summary>
    public static class UserDialogs
    {
        /// <summary>Ties the dialogs to the activity.</summary>
        public static void Init(Android.App.Activity activity)
        {
        }
    }
}
