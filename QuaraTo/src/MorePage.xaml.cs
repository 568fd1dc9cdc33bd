/*
 * Keeps taps on the embedded ad view from loading inside the page. When the ad view is about to
 * navigate to an http URL that differs from the ad source text, it logs a "More Page Ad" click,
 * opens the URL in the device browser, and cancels navigation in the view.
 */
using static QuaraTo.QuaraToApp;
using QuaraTo.Constants;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using System;
using QuaraTo.Base;

namespace QuaraTo
{
    public partial class MorePage : BaseView
    {
        public MorePage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            adview.Navigating += (s, e) =>
            {

                var urlString = e.Url.ToString();
                var adsourceString = adsource.Text;
                if (urlString != null && adsourceString != null)
                {

                    // The comparison ignores case, so loading the ad source itself is let through.
                    // Non-http schemes are also left to the view.
                    if (!e.Url.ToLower().Equals(adsource.Text.ToLower()) && e.Url.StartsWith("http"))
                    {
                        try
                        {
                            GoogleAnalytics.Current.Tracker.SendEvent("Ad Clicks", "click", "More Page Ad");

                            Device.OpenUri(new Uri(e.Url));
                        }
                        catch (Exception exc)
                        {
                            // A failure to log or open the URL is reported to Google Analytics and
                            // App Center rather than thrown.
                            GoogleAnalytics.Current.Tracker.SendException(exc.ToString(), false);
                            Crashes.TrackError(exc);
                        }
                        // This runs even when opening the URL failed, so the ad view stays on its
                        // source.
                        e.Cancel = true;
                    }
                }
            };
        }
    }
}
