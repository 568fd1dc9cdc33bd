// Stands in for Xamarin.Essentials' Android start (Platform.Init) and its permission answers
// (Platform.OnRequestPermissionsResult). The shared members are in stubs/Plugins.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Ties Xamarin.Essentials to the activity.
    /// </summary>
    public static class Platform
    {
        /// <summary>Gets the activity Init was given.</summary>
        public static Android.App.Activity CurrentActivity { get; private set; }

        /// <summary>Starts Xamarin.Essentials with the activity.</summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }

        /// <summary>Hands a permission answer to pending requests; the host asks for none.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
