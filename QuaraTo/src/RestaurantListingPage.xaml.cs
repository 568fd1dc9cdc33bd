/*
 * Code-behind for the restaurant search results page. On a binding-context change it hands its
 * list view to RestaurantListingViewModel2. It also subscribes alert handlers for search errors,
 * login warnings, generic messages and connectivity problems. Outbound links from the ad web view
 * are logged and opened in the device browser.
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
	public partial class RestaurantListingPage : BaseView
	{
		/// <summary>
		/// Public view model reference, set from BindingContext on each binding-context change.
		/// </summary>
		public RestaurantListingViewModel2 vm;

		private int heightForPopup;

		private int widthForPopup;

		public RestaurantListingPage()
		{
			InitializeComponent();

			NavigationPage.SetBackButtonTitle(this, "");
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			vm = BindingContext as RestaurantListingViewModel2;
			// Gives the view model direct access to the page's list view control.
			vm.RestaurantListView = RestaurantListView;

			// Shows the error's description when event args are supplied, otherwise a generic
			// retry message.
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
					// Only choosing "Login" opens the login landing page; "Cancel" just closes the
					// alert.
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

			// Loads of the ad's own source (case-insensitive) and non-http URLs stay in the view.
			// Other links are logged under the search-results label, opened externally and
			// cancelled in the view.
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
					// Cancelled even when opening the link threw.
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

			// Stored as rounded whole numbers on each size change.
			heightForPopup = Convert.ToInt32(height);
			widthForPopup = Convert.ToInt32(width);
		}

	}
}
