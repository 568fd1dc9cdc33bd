// Stands in for Plugin.CurrentActivity: keeps the activity on screen for other plugins.
namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Holds the current activity.
    /// </summary>
    public class CrossCurrentActivity
    {
        /// <summary>Gets the one instance.</summary>
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        /// <summary>Gets the activity on screen.</summary>
        public Android.App.Activity Activity { get; private set; }

        /// <summary>Starts tracking with the activity.</summary>
        public void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            Activity = activity;
        }
    }
}
