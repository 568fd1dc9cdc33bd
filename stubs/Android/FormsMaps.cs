// Stands in for Xamarin.Forms.Maps' Android start (Xamarin.FormsMaps.Init).
namespace Xamarin
{
    /// <summary>
    /// Starts the maps renderer.
    /// </summary>
    public static class FormsMaps
    {
        /// <summary>Registers the map renderer with the activity.</summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }
}
