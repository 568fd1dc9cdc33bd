/*
 * Android counterpart of the restaurant search results page. It does the same view-model wiring:
 * the list view handed to RestaurantListingViewModel2, and alerts for search errors, login
 * warnings, generic messages and connectivity issues. It also sends ad links to the external
 * browser. It differs in two ways: the navigation bar back button is always hidden, and the
 * FastCellCache is flushed whenever the page disappears.
 */
using System;
using System.Net.NetworkInformation;

using Xamarin.Forms;
using QuaraTo.Base;

using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Svg.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using Rg.Plugins.Popup.Extensions;

namespace QuaraTo
{
	public partial class RestaurantListingPageAndroid : BaseView
	{
		public RestaurantListingViewModel2 vm;

		private int heightForPopup;

		private int widthForPopup;

		public RestaurantListingPageAndroid()
		{
			InitializeComponent();

			NavigationPage.SetBackButtonTitle(this, "");

			// The back button is hidden unconditionally, with no platform check.
			NavigationPage.SetHasBackButton(this, false);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// Runs after base.OnDisappearing on every disappearance, including when another page
			// is pushed on top, not only when this page is popped.
			AppHelper.FastCellCache.FlushAllCaches();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			vm = BindingContext as RestaurantListingViewModel2;
			// The view model works with this page's list view control directly.
			vm.RestaurantListView = RestaurantListView;

			// Falls back to a generic retry message when no event args are supplied.
			vm.RegisterSearchError += async (object o, MessageErrorEventArgs e) => {
				if  ( e != null )
				{
					DisplayAlert("QuaraTo", e.Description, "OK");
				}
				else
				{
					DisplayAlert("QuaraTo", "There was an issue with your request. Please try again.", "OK");
				}
			};

			vm.NeedToBeLoggedInWarning += async (object o, MessageWarningEventArgs e) => {
				if  ( e != null )
				{
					// A true result means "Login" was chosen; the login landing page then opens
					// with returnToCurrentFlow set to false.
					var ans = await DisplayAlert("QuaraTo", e.Description, "Login", "Cancel");
					if (ans) {
						await PageFlows.DisplayLoginLandingPage(returnToCurrentFlow: false);
					}
				}
			};

			vm.GenericOKMessageToUser += async (object o, MessageEventArgs e) => {

				if  ( e != null )
				{
					DisplayAlert("", e.MessageToPresent, "OK");
				}
			};

			// The ad's own source URL, compared case-insensitively, keeps loading inside the view.
			// Other http links are logged, opened externally and cancelled in the view.
			adview.Navigating += (sender, e) =>
			{
				string urlString = e.Url.ToString();
				string adsourceString = adsource.Text;
				if (urlString != null && adsourceString != null && !e.Url.ToLower().Equals(adsource.Text.ToLower()) && e.Url.StartsWith("http"))
				{
					try
					{
						GoogleAnalytics.Current.Tracker.SendEvent("Ad Clicks", "click", "App Search Results Page Ad");
						Device.OpenUri(new Uri(e.Url));
					}
					catch (Exception ex)
					{
						GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
						Crashes.TrackError(ex);
					}
					// The in-view navigation is cancelled whether or not the external open
					// succeeded.
					e.Cancel = true;
				}
			};

			vm.ConnectivityIssueMessageToUser += async (object o, MessageEventArgs e) => {
				if  ( e != null )
				{
					DisplayAlert("QuaraTo", "Unable to connect to QuaraTo", "OK");
				}
			};
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// Convert.ToInt32 rounds half to even, e.g. 640.5 becomes 640.
			heightForPopup = Convert.ToInt32(height);
			widthForPopup = Convert.ToInt32(width);
		}
	

	}
}
