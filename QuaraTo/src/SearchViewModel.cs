/*
 * Drives the restaurant search page. It keeps the search form state (location text, search term,
 * radius and allergens) and turns a search into a push of RestaurantListingViewModel2 carrying
 * those values. When the location box is empty and location is available, the search position
 * comes from the stored last known coordinates; otherwise the typed text is geocoded.
 * OnViewAppearing prepares the page every time it shows: it restores the radius, may reset the
 * session's search allergens from the profile, rebuilds the allergen bindings and starts a
 * platform-specific ad fetch. OnViewDisappearing stores the radius for the next appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

using Xamarin.Forms.Maps;
using Xamarin.Forms;
using Plugin.GoogleAnalytics;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace QuaraTo
{
	[ViewType(typeof(SearchPage))]
	public class SearchViewModel : ViewModel, IAllergenViewModel
	{
		public SearchViewModel()
		{
			// Resolved once at construction. GeocodeSearchLocationAsync uses this service as its
			// fallback geocoder.
			RestaurantService = Resolver.Resolve<Services.IRestaurantService>();
		}

		public Services.IRestaurantService RestaurantService { get; set; }

		//List for search form radius pricker
		string _radiusSelected;

		List<string> _searchAllergies;


		QuaraToAllergensModel _quaraToAllergens;

		UserSelectedAllergensModel _userSelectedAllergens;
		bool _allergensAndIntolerancesVisibility;
		double _primarySearchViewOpacity;
		bool _searchViewEnabled;
		bool _allergensAndIntolerancesBackgroundVisibility;
		Command _getSearchCommand;
		Command _getAllergensAndIntolerancesCommand;
		Command _selectOtherAllergensCommand;
		Command _allergenSelectedVMCommand;
		Command _getAdSourceCommand;
		WebViewSource _adHtmlSource;

		string _searchLocation = string.Empty;
		string _searchLocationEntryText = string.Empty;
		string _searchTerm = string.Empty;
		/// <summary>
		/// Picker options. The chosen string itself is what reaches the listing page as
		/// SearchRadius.
		/// </summary>
		List<string> _radiusList = new List<string>{
            "2 miles",
            "5 miles",
            "10 miles",
            "20 miles"
        };

		/// <summary>
		/// Rebuilt on each appearance from QuaraToApp.MySearchAllergens.
		/// </summary>
		public List<AllergenDetailViewModel> AEAllergens2 { get; set; }

		/// <summary>
		/// Filled by CommonProfileBindings.SetupAllergenLayout during OnViewAppearing.
		/// </summary>
		public StackLayout QuaraToAllergensLayout { get; set; }

		/// <summary>
		/// Invoked directly with a code and message. MissingSearchLocation fires when no search
		/// position can be had, and ConnectivityIssueMessageToUser fires when the device is offline
		/// on appearance.
		/// </summary>
		public EventHandler<MessageErrorEventArgs> MissingSearchLocation { get; set; }
		public EventHandler<MessageErrorEventArgs> AllergensError { get; set; }
		public EventHandler<MessageEventArgs> ConnectivityIssueMessageToUser { get; set; }
		public QuaraToAllergensModel QuaraToAllergens
		{
			get { return _quaraToAllergens; }
			set { SetProperty(ref _quaraToAllergens, value); }
		}

		public UserSelectedAllergensModel UserSelectedAllergens
		{
			get { return _userSelectedAllergens; }
			set { SetProperty(ref _userSelectedAllergens, value); }
		}

		public bool AllergensAndIntolerancesVisibility
		{
			get { return _allergensAndIntolerancesVisibility; }
			set { SetProperty(ref _allergensAndIntolerancesVisibility, value); }
		}

		public double PrimarySearchViewOpacity
		{
			get { return _primarySearchViewOpacity; }
			set { SetProperty(ref _primarySearchViewOpacity, value); }
		}

		public bool SearchViewEnabled
		{
			get { return _searchViewEnabled; }
			set { SetProperty(ref _searchViewEnabled, value); }
		}

		public string SearchLocation
		{
			get { return _searchLocation; }
			set { SetProperty(ref _searchLocation, value); }
		}

		public string SearchLocationEntryText
		{
			get { return _searchLocationEntryText; }
			set { SetProperty(ref _searchLocationEntryText, value); }
		}

		public string SearchTerm
		{
			get { return _searchTerm; }
			set { SetProperty(ref _searchTerm, value); }
		}

		public List<string> RadiusList
		{
			get { return _radiusList; }
			set { SetProperty(ref _radiusList, value); }
		}

		public string RadiusSelected
		{
			get { return _radiusSelected; }
			set { SetProperty(ref _radiusSelected, value); }
		}

		public List<string> SearchAllergies
		{
			get { return _searchAllergies; }
			set { SetProperty(ref _searchAllergies, value); }
		}

		public bool AllergensAndIntolerancesBackgroundVisibility
		{
			get { return _allergensAndIntolerancesBackgroundVisibility; }
			set { SetProperty(ref _allergensAndIntolerancesBackgroundVisibility, value); }
		}

		public Command RestaurantSearchCommand
		{
			get
			{
				// Created on first access and then reused. CanExecute always returns true, so the
				// command never disables its control.
				return _getSearchCommand ?? (_getSearchCommand = new Command(
					async () =>
					{
						await ExecuteSearchResultsCommand();
					}
					, () => { return true; }));
			}
		}

		public Command AllergensAndIntolerancesCommand
		{
			get
			{

				// Same lazy pattern as the search command; each execution toggles the allergen
				// panel.
				return _getAllergensAndIntolerancesCommand ?? (_getAllergensAndIntolerancesCommand = new Command(
					async () => await GetAllergensAndIntolerances()
					, () => { return true; }));
			}
		}

		public SearchPage Root { get; set; }

		/// <summary>
		/// Chooses the search position from two inputs, whether location services are available and
		/// whether SearchLocation is empty. Empty with location on uses the saved coordinates,
		/// empty with location off raises error 1001, and any typed text is geocoded.
		/// </summary>
		async Task ExecuteSearchResultsCommand()
		{
			if ((QuaraToApp.QuaraToAppSettings.IsLocationAvailable) && (SearchLocation.Length == 0))
			{
				Position position = new Position();
				try
				{
					position.Latitude = Settings.LastKnownLatitude;
					position.Longitude = Settings.LastKnownLongitude;
					// A saved coordinate of exactly zero on either axis counts as no fix. For
					// example, latitude 51.5 with longitude 0 still leads to error 1000.
					if ((position.Latitude != 0) && (position.Longitude != 0))
					{
						var result = await DisplaySearchResultsPageAsync(position);
						ProcessSearchResultAction(result, position);
					}
					else
					{
						MissingSearchLocation(this, new MessageErrorEventArgs(AEMessageError.UnableToDetermineSearchLocation, 1000, "Please enter a restaurant location."));
					}
				}
				catch (Exception error)
				{
				}

			}
			else if ((!QuaraToApp.QuaraToAppSettings.IsLocationAvailable) && (SearchLocation.Length == 0))
			{
				MissingSearchLocation(this, new MessageErrorEventArgs(AEMessageError.LocationServicesDisabled, 1001, "Please provide a restaurant location."));
			}
			else if (SearchLocation.Length > 0)
			{
				// GeocodeSearchLocationAsync never throws out to here: it returns a default Position
				// (0,0) when geocoding fails or finds nothing, and that position is still passed on
				// to the results page.
				var positions = await Task.WhenAll(GeocodeSearchLocationAsync());
				// Task.WhenAll over one task yields a one-element array, so FirstOrDefault picks
				// that single position.
				var goToNextPage = await DisplaySearchResultsPageAsync(positions.FirstOrDefault());
				ProcessSearchResultAction(goToNextPage, positions.FirstOrDefault());
			}
		}

		/// <summary>
		/// Builds the allergen names to forward, then pushes the listing page. The initializer
		/// passed to PushAsync copies the location text, position, term, radius and allergen list
		/// onto the new view model.
		/// </summary>
		Task<bool> DisplaySearchResultsPageAsync(Position positionItem)
		{
			var completion = new TaskCompletionSource<bool>();

			List<string> listToSend = new List<string>();

			//we'll build a new list with the string values for the allergens for the UI to bind to

			if (QuaraToApp.QuaraToAllergensAll != null)
			{
				foreach (var allergen in QuaraToApp.MySearchAllergens)
				{
					// A search allergen is forwarded only when QuaraToAllergensAll.data has an
					// entry with the same name and an order other than 999999; a null data list
					// counts as no match. For example, with MySearchAllergens holding "Peanut" and
					// "Gluten" and only Peanut in the catalog, just "Peanut" is sent.
					if (QuaraToApp.QuaraToAllergensAll.data?.Where(x => x.order != 999999 && x.name == allergen)?.Any() ?? false)
					{
						listToSend.Add(allergen);
					}
				}
			}

			Navigation.PushAsync<RestaurantListingViewModel2>(
				(vm, page) =>
				{
					vm.SearchZiporCity = this.SearchLocation;
					vm.PositionLocation = positionItem;
					vm.SearchTerm = this.SearchTerm;
					vm.SearchRadius = this.RadiusSelected;

					vm.UserSelectedAllergens = listToSend;

				}, false);

			return completion.Task;
		}

		/// <summary>
		/// With a true result, the search view is disabled, the top page is popped and the listing
		/// is pushed again for the same position. A false result does nothing.
		/// </summary>
		async Task ProcessSearchResultAction(bool result, Position positionItem)
		{
			if (result)
			{
				SearchViewEnabled = false;
				Navigation.PopAsync(true);
				await DisplaySearchResultsPageAsync(positionItem);
			}
		}

		/// <summary>
		/// Tries the Xamarin.Forms.Maps geocoder first and takes its first match. If that geocoder
		/// finds nothing, RestaurantService.QueryGoogleAPI is asked, and a null answer from it
		/// gives a default Position.
		/// </summary>
		async Task<Position> GeocodeSearchLocationAsync()
		{
			try
			{
				var geocoder = new Geocoder();
				const string pattern = @"^\d{5}(?:[-\s]\d{4})?$";
				bool isZipCode = System.Text.RegularExpressions.Regex.Match(SearchLocation, pattern).Success;

				// ConfigureAwait(false) lets the rest of this method continue off the UI thread.
				// It only builds and returns a Position after that point.
				var possiblePositions = await geocoder.GetPositionsForAddressAsync(SearchLocation).ConfigureAwait(false);
				if (possiblePositions.Any())
				{
					//search with normally with zip code or combo of city and state
					var firstPossiblePosition = possiblePositions.FirstOrDefault();
					return new Position
					{
						Latitude = firstPossiblePosition.Latitude,
						Longitude = firstPossiblePosition.Longitude
					};
				}
				else
				{
					var googleLocation = await RestaurantService.QueryGoogleAPI(SearchLocation, new CancellationToken());
					if (googleLocation != null)
					{
						return new Position
						{
							Latitude = googleLocation.latitude,
							Longitude = googleLocation.longitude
						};
					} else
					{
						return new Position();
					}
				}
			}
			catch (Exception error)
			{
				Task.Delay(200);
				return new Position();
			}
		}

		/// <summary>
		/// Each flag is flipped from its own current value, so the three booleans stay in step only
		/// as far as their starting values do. Opacity alone follows the new visibility: 0 when the
		/// panel shows, 1 when it hides.
		/// </summary>
		async Task GetAllergensAndIntolerances()
		{
			AllergensAndIntolerancesVisibility = !AllergensAndIntolerancesVisibility;

			PrimarySearchViewOpacity = AllergensAndIntolerancesVisibility ? 0 : 1;

			SearchViewEnabled = !SearchViewEnabled;

			AllergensAndIntolerancesBackgroundVisibility = !AllergensAndIntolerancesBackgroundVisibility;
		}

		public Command AllergenSelectedVMCommand
		{
			get
			{
				return _allergenSelectedVMCommand ?? (_allergenSelectedVMCommand = new Command<AllergenDetailViewModel>(
					async (AllergenDetailViewModel allergen) =>
					{
						await ExecuteAllergenSelectedVMCommand(allergen);
					}, (AllergenDetailViewModel allergen) => { return true; }));
			}
		}

		public async Task ExecuteAllergenSelectedVMCommand(AllergenDetailViewModel allergenVM)
		{
			// Stamping the time restarts the window that ShouldResetSearchAllergens measures. The
			// override flag is set before the shared selection handler runs.
			Settings.SearchAllergensLastUpdate = DateTime.UtcNow;
			Settings.SearchAllergensOverride = true;

			CommonProfileCommands.ExecuteAllergenSelectedCommand(allergenVM, true, false, true, true);
		}

		public Command SelectOtherAllergensCommand
		{
			get
			{
				return _selectOtherAllergensCommand ?? (_selectOtherAllergensCommand = new Command<AllergenDetailDto>(
					async (AllergenDetailDto allergen) =>
					{
						await ExecuteSelectOtherAllergensCommand(allergen);
					}, (AllergenDetailDto allergen) => { return true; }));
			}
		}

		public async Task ExecuteSelectOtherAllergensCommand(AllergenDetailDto allergenVM)
		{
		}

		/// <summary>
		/// Length of a search allergen session, built from the hour count in ConstValues.
		/// </summary>
		static TimeSpan ForceSearchAllergenResetTimespan
		{
			get
			{
				return TimeSpan.FromHours(ConstValues.HOURS_UNTIL_SEARCH_ALLERGEN_SESSION_EXPIRES);
			}
		}

		/// <summary>
		/// Returns true when there is no last use time, or when strictly more than
		/// ForceSearchAllergenResetTimespan has passed since it in UTC. With the constant at 24, a
		/// time 30 hours ago gives true and one 10 hours ago gives false.
		/// </summary>
		public static bool ShouldResetSearchAllergens(DateTime? lastUseTime)
		{
			if (lastUseTime == null)
			{
				return true;
			}

			TimeSpan? elapsedTime = DateTime.UtcNow - lastUseTime;
			TimeSpan resetTimespan = ForceSearchAllergenResetTimespan;

			if (elapsedTime == null)
			{
				return false;
			}

			return elapsedTime.GetValueOrDefault() > resetTimespan;
		}

		/// <summary>
		/// The ad lambdas started at the end are not awaited, so AdHtmlSource is set some time
		/// after this method returns.
		/// </summary>
		public async override void OnViewAppearing()
		{
			base.OnViewAppearing();

			QuaraToApp.WhereComingFrom = WhereComingFrom.SearchPage;

			//connectivity issues
			if (QuaraToApp.IsConnected == false)
			{
				// When offline, the user is told and the method stops here. Analytics, radius,
				// location text, allergen reset and ad loading are all skipped.
				ConnectivityIssueMessageToUser(this, new MessageEventArgs(""));
				return;
			}

			GoogleAnalytics.Current.Tracker.SendView("SearchPage");

			// Logged in means the settings object exists and the bearer token is non-empty. Only
			// then are profile allergens copied into a reset search list.
			var isLoggedIn = QuaraToApp.QuaraToAppSettings != null && QuaraToApp.QuaraToAppSettings.BearerAccessToken != null && QuaraToApp.QuaraToAppSettings.BearerAccessToken.Length > 0;

			// We're on the search page, so we don't want to show the greeting popup if we happen to be waiting for it
			QuaraToApp.LoginLandingPageIsActive = false;

			AllergensAndIntolerancesVisibility = false;
			PrimarySearchViewOpacity = 1.0;
			SearchViewEnabled = true;

			// An empty saved radius is replaced by ConstValues.DEFAULT_SEARCH_RADIUS and written
			// back, so later appearances read the default from Settings.
			if (Settings.RadiusSelected != "")
			{
				RadiusSelected = Settings.RadiusSelected;
			}
			else
			{
				Settings.RadiusSelected = ConstValues.DEFAULT_SEARCH_RADIUS;
				RadiusSelected = Settings.RadiusSelected;
			}


			if (QuaraToApp.QuaraToAppSettings.IsLocationAvailable)
			{
				// Only the entry text changes here. SearchLocation is left as it was, so
				// ExecuteSearchResultsCommand still sees it as empty when nothing was typed.
				SearchLocationEntryText = "Current Location";
			}
			else
			{
				SearchLocationEntryText = "Type Location Here";
			}

			var resetSetBySystem = false;
			try
			{
				// Reading the setting is only a probe. If the read throws, the last update is
				// stamped with the current time below, so the reset check that follows has a value
				// to compare.
				var lastAllergensResetDate = Settings.SearchAllergensLastUpdate;
			}
			catch
			{
				resetSetBySystem = true;
			}

			if (resetSetBySystem)
			{
				Settings.SearchAllergensLastUpdate = DateTime.UtcNow;
			}

			// When the session has expired, the override flag is cleared and the search list
			// starts over. If the user is logged in, the list is refilled from profile allergens
			// that match a catalog entry whose order is not 999999; otherwise it stays empty.
			if (ShouldResetSearchAllergens(Settings.SearchAllergensLastUpdate))
			{
				Settings.SearchAllergensOverride = false;

				// Note: on more thought I only reset search allergens and not the rest of Allergen-wide data.
				QuaraToApp.MySearchAllergens = new List<string>();

				if (isLoggedIn && QuaraToApp.MyProfileAllergens != null)
				{
					foreach (var allergen in QuaraToApp.MyProfileAllergens)
					{
						var found = false;
                        if (QuaraToApp.QuaraToAllergensAll != null)
                        {
                            found = QuaraToApp.QuaraToAllergensAll.data.Where(x => x.order != 999999 && x.name == allergen).Any();
                        }
						

						if (found)
						{
							QuaraToApp.MySearchAllergens.Add(allergen);
						}
					}

				}
			}


			// Bindings and layout are rebuilt from MySearchAllergens whether or not a reset
			// happened.
			AEAllergens2 = CommonProfileBindings.SetupBindingsForAllergiesToDisplayOnDarkBackground(QuaraToApp.MySearchAllergens, true);

			CommonProfileBindings.SetupAllergenLayout(this, QuaraToAllergensLayout, moreAllergensEnabled: false, null, null);

			AllergensAndIntolerancesBackgroundVisibility = true;

			//get ads works now
			var adTimestamp = (Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
			// The timestamp is the whole number of seconds since the Unix epoch, appended as a ts
			// query value so each request URL differs. Device.OnPlatform runs only the lambda for
			// the current platform.
			Device.OnPlatform(
				iOS: async () =>
				{
					using (var handler = new ModernHttpClient.NativeMessageHandler())
					using (var client = new System.Net.Http.HttpClient(handler))
					{
						var cachedResult = string.Empty;

						try
						{
							var formattedURI = string.Format("https://{0}.restaurant-ads.example/wp-content/ads/ios_ad.html", QuaraToApp.UrlSubDomain);
							formattedURI = formattedURI + "?ts=" + adTimestamp;
							// The iOS request also asks for a max-age of zero and sends explicit
							// Accept and User-Agent headers. The Android request sends none of
							// these.
							client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue()
							{
								MaxAge = TimeSpan.Zero
							};
							client.DefaultRequestHeaders.Add(
								"Accept",
								"text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
							client.DefaultRequestHeaders.Add(
								"User-Agent",
								"Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/29.0.1547.76 Safari/537.36");

							// The awaits resume on the UI thread, where AdHtmlSource is assigned.
							using (var response = await client.GetAsync(formattedURI))
							{
								if (response.IsSuccessStatusCode)
								{
									var result = await response.Content.ReadAsStringAsync();
									AdHtmlSource = new HtmlWebViewSource
									{
										Html = result
									};
								}
								else
								{
									// A non-success status produces a small page showing a 320 by
									// 50 placeholder image, tagged d=ios and carrying the same
									// timestamp.
									var tempHtml = new HtmlWebViewSource();
									var formattedURIPlaceholderHtml = string.Format("https://{0}.restaurant-ads.example/wp-content/ads/images/ad_placeholder.jpg", QuaraToApp.UrlSubDomain);
									formattedURIPlaceholderHtml = formattedURIPlaceholderHtml + "?d=ios";
									formattedURIPlaceholderHtml = formattedURIPlaceholderHtml + "&ts=" + adTimestamp;

									tempHtml.Html =
											"<html>" +
											"<head>" +
											"\n\t\t\t\t\t\t\t\t\t" +
											"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />" +
											"\n<meta name=\"viewport\" content=\"width=320\" />" +
											"\n<body style=\"margin:0; padding:0\"><img src=\"" + formattedURIPlaceholderHtml + "\" width=\"320\" height=\"50\">" +
											"\n</body></html>";

									AdHtmlSource = tempHtml;
								}
							}
						}
						catch (Exception error)
						{
						}
					}
				},
				Android: async () =>
				{
					using (var handler = new ModernHttpClient.NativeMessageHandler())
					using (var client = new System.Net.Http.HttpClient(handler))
					{
						var cachedResult = string.Empty;
						try
						{
							var formattedURI = string.Format("https://{0}.restaurant-ads.example/wp-content/ads/android_ad.html", QuaraToApp.UrlSubDomain);
							formattedURI = formattedURI + "?ts=" + adTimestamp;

							using (var response = await client.GetAsync(formattedURI))
							{
								if (response.IsSuccessStatusCode)
								{
									var result = await response.Content.ReadAsStringAsync();
									AdHtmlSource = new HtmlWebViewSource
									{
										Html = result
									};
								}
								else
								{
									// Same placeholder page as on iOS, but tagged d=android.
									var tempHtml = new HtmlWebViewSource();
									var formattedURIPlaceholderHtml = string.Format("https://{0}.restaurant-ads.example/wp-content/ads/images/ad_placeholder.jpg", QuaraToApp.UrlSubDomain);
									formattedURIPlaceholderHtml = formattedURIPlaceholderHtml + "?d=android";
									formattedURIPlaceholderHtml = formattedURIPlaceholderHtml + "&ts=" + adTimestamp;
									tempHtml.Html =
											"<html>" +
											"<head>" +
											"\n\t\t\t\t\t\t\t\t\t" +
											"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />" +
											"\n<meta name=\"viewport\" content=\"width=320\" />" +
											"\n<body style=\"margin:0; padding:0\"><img src=\"" + formattedURIPlaceholderHtml + "\" width=\"320\" height=\"50\">" +
											"\n</body></html>";

									AdHtmlSource = tempHtml;
								}
							}
						}
						catch (Exception error)
						{
						}
					}
				}
			);
		}


		public WebViewSource AdHtmlSource
		{
			get { return _adHtmlSource; }
			set { SetProperty(ref _adHtmlSource, value); }
		}

		public override void OnViewDisappearing()
		{
			base.OnViewDisappearing();

			// Saved so the next OnViewAppearing restores this radius instead of the default.
			Settings.RadiusSelected = this.RadiusSelected;
		}
	}
}
