// Stands in for Rg.Plugins.Popup's Android half: Popup.Init and the back button on popups. The
// popup stack is the shared half's (stubs/Plugins, PopupNavigation.Instance).
using System;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    /// <summary>
    /// The popup platform of the activity.
    /// </summary>
    public static class Popup
    {
        /// <summary>Ties popups to the activity.</summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }

        /// <summary>
        /// Back with a popup on screen closes the top popup and returns true; with none, runs
        /// backPressedHandler and returns false.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popups = PopupNavigation.Instance;
            if (popups.PopupStack.Count > 0)
            {
                var top = popups.PopupStack[popups.PopupStack.Count - 1];
                if (!top.SendBackButtonPressed())
                {
                    popups.PopAsync();
                }
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
