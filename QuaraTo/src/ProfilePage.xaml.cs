/*
 * Sets up the profile page once its binding context is set. It gives the ProfileViewModel the
 * page's allergen layout and hides the edit button text when a profile name exists. It turns the
 * view model's message events into alerts. Clicks on the ad view are handled the same way as on
 * the More page: a "Profile Page Ad" event is logged, the link opens in the device browser, and
 * navigation in the view is cancelled.
 */
using System;
using QuaraTo.Base;
using QuaraTo.Constants;
using static QuaraTo.QuaraToApp;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;

namespace QuaraTo
{
    public partial class ProfilePage : BaseView
    {
	    /// <summary>
	    /// Assigned in OnBindingContextChanged, not in the constructor.
	    /// </summary>
	    private ProfileViewModel vm;
        public ProfilePage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // Only on Android, the navigation back button is hidden for this page.
            Device.OnPlatform(Android: () =>
                NavigationPage.SetHasBackButton(this, false));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The binding context must be a ProfileViewModel. The cast with as yields null
            // otherwise, and vm is used right after.
            vm = BindingContext as ProfileViewModel;
            // The view model is handed the page's allergen layout control directly.
            vm.QuaraToAllergensLayout = QuaraToAllergensLayout;
            if (!string.IsNullOrEmpty(vm.UserProfileByName))
            {
               // A non-empty UserProfileByName blanks the edit button's text.
               EditProfileButton.Text = "";
            }

            // The alert shows the event's own MessageToPresent. DisplayAlert is not awaited.
            vm.GenericOKMessageToUser += async (o, e) => {  if (e != null) { DisplayAlert("QuaraTo", e.MessageToPresent, "OK");  } };



            adview.Navigating += (s, e) =>
            {

                var urlString = e.Url.ToString();
                var adsourceString = adsource.Text;
                if (urlString != null && adsourceString != null)
                {

                    if (!e.Url.ToLower().Equals(adsource.Text.ToLower()) && e.Url.StartsWith("http"))
                    {

                        try
                        {
                            GoogleAnalytics.Current.Tracker.SendEvent("Ad Clicks", "click", "Profile Page Ad");


                            Device.OpenUri(new Uri(e.Url));
                        }
                        catch (Exception exc)
                        {
                            GoogleAnalytics.Current.Tracker.SendException(exc.ToString(), false);
                            Crashes.TrackError(exc);
                        }
                        e.Cancel = true;
                    }
                }
            };
            // Unlike the message above, this alert always shows fixed text, whatever the event
            // carries.
            vm.ConnectivityIssueMessageToUser += async (o, e) => { if (e != null) { DisplayAlert("QuaraTo", "Unable to connect to QuaraTo", "OK"); } };
        }


        /// <summary>
        /// Both lifecycle overrides only call the base implementation.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

    }
}
