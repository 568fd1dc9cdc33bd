/*
 * Code-behind for the restaurant detail page. When the binding context is set, it takes the
 * RestaurantDetailViewModel, turns the view model's login, message and connectivity events into
 * alerts, and sends ad links out to the external browser. It also places the restaurant's map pin
 * at that point. Each time the page appears, it rebuilds the directions text from the restaurant's
 * address fields. The vm field is assigned only in OnBindingContextChanged, so OnAppearing and the
 * back-button override depend on the binding context having been set first.
 */
using QuaraTo.Base;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace QuaraTo
{
	public partial class RestaurantDetailPage : BaseView
	{
		/// <summary>
		/// View model cast from BindingContext; the event handlers, lifecycle overrides and setup
		/// methods all read it.
		/// </summary>
		RestaurantDetailViewModel vm;

		/// <summary>
		/// Page height and width as whole numbers, refreshed on every size allocation.
		/// </summary>
		private int heightForPopup;

		private int widthForPopup;

		public RestaurantDetailPage()
		{
			InitializeComponent();

			NavigationPage.SetBackButtonTitle(this, "");

			// Only Android gets an action here, which hides the navigation bar back button; the
			// iOS and WinPhone branches are null.
			Device.OnPlatform(
					Android: () => { NavigationPage.SetHasBackButton(this, false); },
					iOS: null,
					WinPhone: null
			);

		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Runs on every appearance, so the directions text is rebuilt each time the page is
			// shown.
			await SetupDirectionDetails(vm);

		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			vm = BindingContext as RestaurantDetailViewModel;

			// The alert returns true only for "Login", and only then does the login landing page
			// open, with returnToCurrentFlow set to false.
			vm.NeedToBeLoggedInWarning += async (object o, MessageWarningEventArgs e) => {
				if  ( e != null )
				{
					var ans = await DisplayAlert("QuaraTo", e.Description, "Login", "Cancel");
					if (ans)
					{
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

			// The ad web view's own source URL (compared case-insensitively) and non-http URLs
			// load inside the view. Any other http or https link is logged as an ad click, opened
			// in the device browser and cancelled in the view.
			adview.Navigating += (sender, e) =>
			{
				string urlString = e.Url.ToString();
				string adsourceString = adsource.Text;
				if (urlString != null && adsourceString != null && !e.Url.ToLower().Equals(adsource.Text.ToLower()) && e.Url.StartsWith("http"))
				{
					try
					{
						GoogleAnalytics.Current.Tracker.SendEvent("Ad Clicks", "click", "Detail Page Ad");
	                    Device.OpenUri(new Uri(e.Url));
					}
					catch (Exception ex)
					{
						// A failure to open the link is reported to Google Analytics as non-fatal
						// and to App Center Crashes.
						GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
						Crashes.TrackError(ex);
					}
                	// The navigation is cancelled whether or not opening the link succeeded.
                	e.Cancel = true;
				}
			};

			vm.ConnectivityIssueMessageToUser += async (object o, MessageEventArgs e) => {
				if  ( e != null )
				{
					DisplayAlert("QuaraTo", "Unable to connect to QuaraTo", "OK");
				}
			};
				
			// Not awaited; the map pin is placed directly from the binding-context change.
			SetupMapDetailsLocationPosition(vm);
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// Convert.ToInt32 rounds half to even, e.g. 812.5 becomes 812 and 813.5 becomes 814.
			heightForPopup = Convert.ToInt32(height);
			widthForPopup = Convert.ToInt32(width);
		}



		protected override bool OnBackButtonPressed()
		{
			// A non-null rating-flow completion source means the page was reached during the
			// rating flow, so the app returns to the profile page before the default back handling
			// runs.
			if(vm.TaskCompletionSourceForRatingFlow != null)
			{
				QuaraToApp.GoBackToProfilePageNonModalAction();
			}

			return base.OnBackButtonPressed();
		}

		public async Task SetupMapDetailsLocationPosition(RestaurantDetailViewModel vm)
		{
			try
			{
				// The user's location dot is shown only when the app settings report location as
				// available.
				MyMap.IsShowingUser = QuaraToApp.QuaraToAppSettings.IsLocationAvailable;

				var restaurantPin = new Pin()
				{
					Type = PinType.Place,
					Position = new Position(vm.Restaurant.AddressLatitude, vm.Restaurant.AddressLongitude),
					Label = vm.Restaurant.Description,
					Address = vm.AddressText
				};

				// On Android the pin is handed to the custom map's RestaurantPin property. Other
				// platforms add it to Pins and center a one-mile radius on the restaurant.
				if (Device.RuntimePlatform == Device.Android)
				{
					MyMap.RestaurantPin = restaurantPin;

				}
				else
				{
					MyMap.Pins.Add(restaurantPin);
					MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(vm.Restaurant.AddressLatitude, vm.Restaurant.AddressLongitude), Distance.FromMiles(1)));
				}
			}
			catch(Exception)
			{
				
			}
		}

		public async Task SetupDirectionDetails(RestaurantDetailViewModel vm)
		{

			vm.DirectionsText = string.Format("{0} {1}, {2}", vm.Restaurant.AddressLine1, vm.Restaurant.AddressCity, vm.Restaurant.AddressState);
		}

		/// <summary>
		/// Returns the largest haversine distance, in km, from the center pin to any other pin;
		/// returns 0.0 when otherPins is empty.
		/// </summary>
		private double GetGreatestDistanceBetweenCenterPinAndOtherPinsInKilometers(Pin centerPin, IEnumerable<Pin> otherPins)
		{
			var greatestDistanceInKm = 0.0;
			var centerLatLon = new LatLon(centerPin.Position.Latitude, centerPin.Position.Longitude);

			otherPins.ToList().ForEach(p =>
			{                        
				var latLon = new LatLon(p.Position.Latitude, p.Position.Longitude);
				var distance = Haversine.GetDistanceKM(centerLatLon, latLon);
				if(distance > greatestDistanceInKm)
				{
					greatestDistanceInKm = distance;
				}
			});

			return greatestDistanceInKm;
		}

	}
}
