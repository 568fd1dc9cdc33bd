using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

using QuaraTo.Dtos;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using Plugin.GoogleAnalytics;

using System.Threading;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter;


namespace QuaraTo
{
	public partial class QuaraToApp : Xamarin.Forms.Application
	{
		public static ExtendedTabbedPage exTabbedPage;

		public static ViewModelNavigation LostOurNav;
		public static INavigation LostOurNavigation;

		public static NavigationPage myProfileNavigationPage;
		public static NavigationPage searchNavigationPage;
		public static NavigationPage moreNavigationPage;

		static Page myProfilePage;
		static Page searchPage;
		static Page morePage;

		public static bool UseProxy = false;

		public static bool IsConnected
		{
			get
			{
				// We are connected to some Internet/network
				return Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
			}
		}

		/// <summary>
		/// Gets or sets the last use time.
		/// </summary>
		/// <value>The last use time.</value>
		public static DateTime LastUseTime { get; set; }

		/// <summary>
		/// Gets or sets the OAut settings.
		/// </summary>
		/// <value>The OAut settings.</value>
		public static OAuthSettings OAuthSettings { get; set; } // Google

		/// <summary>
		/// Gets or sets the OAuth response.
		/// </summary>
		/// <value>The OAuth response.</value>
		public static OAuthResponse OAuthResponse { get; set; }

		/// <summary>
		/// Gets or sets the facebook O auth settings.
		/// </summary>
		/// <value>The facebook O auth settings.</value>
		public static OAuthSettings FacebookOAuthSettings { get; set; }

		/// <summary>
		/// Gets or sets the twitter O auth settings.
		/// </summary>
		/// <value>The twitter O auth settings.</value>
		public static OAuthSettings TwitterOAuthSettings { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is social login attempt.
		/// </summary>
		/// <value><c>true</c> if this instance is social login attempt; otherwise, <c>false</c>.</value>
		public static Boolean IsSocialLoginAttempt { get; set; }

		/// <summary>
		/// Gets or sets the QuaraTo application settings.
		/// </summary>
		/// <value>The QuaraTo application settings.</value>
		public static AEAppSettings QuaraToAppSettings { get; set; }

		/// <summary>
		/// Gets or sets the where coming from.
		/// </summary>
		/// <value>The where coming from.</value>
		public static WhereComingFrom WhereComingFrom { get; set; }



		/// <summary>
		/// Gets or sets the main page.
		/// </summary>
		/// <value>The main page.</value>
		public static NavigationPage mainPage { get; set; }

		/// <summary>
		/// Gets or sets the main page android.
		/// </summary>
		/// <value>The main page android.</value>
		public static AEMasterDetail mainPageAndroid { get; set; }

		/// <summary>
		/// Gets or sets the QuaraTo user profile.
		/// </summary>
		/// <value>The QuaraTo user profile.</value>
		public static ProfileDto AEUserProfile { get; set; }

		/// <summary>
		/// Gets or sets the QuaraTo allergens all.
		/// </summary>
		/// <value>The QuaraTo allergens all.</value>
		public static AllergenDto QuaraToAllergensAll { get; set; }

		/// <summary>
		/// Gets or sets the QuaraTo badges all.
		/// </summary>
		/// <value>The QuaraTo badges all.</value>
		public static BadgesDataDto QuaraToBadgesAll { get; set; }

		/// <summary>
		/// Gets or sets my search allergens.
		/// </summary>
		/// <value>My search allergens.</value>
		public static List<string> MySearchAllergens { get; set; }

		/// <summary>
		/// Gets or sets my profile allergens.
		/// </summary>
		/// <value>My profile allergens.</value>
		public static List<string> MyProfileAllergens { get; set; }

		/// <summary>
		/// Gets or sets the allergen service.
		/// </summary>
		/// <value>The allergen service.</value>
		public static IAllergenService AllergenService { get; set; }

		/// <summary>
		/// Gets or sets the account service.
		/// </summary>
		/// <value>The account service.</value>
		public static IAccountService AccountService { get; set; }

		/// <summary>
		/// Gets or sets the profile service.
		/// </summary>
		/// <value>The profile service.</value>
		public static IProfileService ProfileService { get; set; }

		/// <summary>
		/// Gets or sets the badge service.
		/// </summary>
		/// <value>The badge service.</value>
		public static IBadgeService BadgeService { get; set; }

		/// <summary>
		/// Gets or sets the URL sub domain.
		/// </summary>
		/// <value>The URL sub domain.</value>
		public static string UrlSubDomain { get; set; }

		/// <summary>
		/// Gets or sets the URL API sub domain.
		/// </summary>
		/// <value>The URL API sub domain.</value>
		public static string UrlApiSubDomain { get; set; }

		/// <summary>
		/// Gets or sets the base address of the app's server, read once in Init from QUARATO_API_URL;
		/// unset, it is https://{UrlApiSubDomain}.quarato.example.
		/// </summary>
		public static string ApiBaseUrl { get; set; }

		/// <summary>
		/// Gets or sets the base address of the geocoding service, read once in Init from
		/// QUARATO_GEOCODE_URL; unset, it is https://maps.googleapis.com.
		/// </summary>
		public static string GeocodeBaseUrl { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [go back to current flow].
		/// </summary>
		/// <value><c>true</c> if [go back to current flow]; otherwise, <c>false</c>.</value>
		public static Boolean GoBackToCurrentFlow { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [login landing page is active].
		/// </summary>
		/// <value><c>true</c> if [login landing page is active]; otherwise, <c>false</c>.</value>
		public static Boolean LoginLandingPageIsActive { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="QuaraTo.QuaraToApp"/> class.
		/// </summary>
		public QuaraToApp ()
		{
			InitializeComponent ();

			// AppCenter is started before any other setup, so failures in the steps that follow
			// can be reported through Crashes.
			AppCenter.Start ("android=YOUR_APPCENTER_ANDROID_SECRET;ios=YOUR_APPCENTER_IOS_SECRET",
				typeof(Analytics), typeof (Crashes));

			// Init must run before the main page is built: SetupPreferences builds BaseUrl from
			// ApiBaseUrl, which is only set here.
			Init ();

			// InitServices contains no await, so all four services are resolved before this call
			// returns, even though its Task is not awaited.
			InitServices();

			Com.OneSignal.OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID").EndInit();

			InitSocial();
			InitGoogleAnalytics ();

			if (Device.RuntimePlatform == Device.iOS) {
				MainPage = GetMainPageIOS ();
			}
			else if (Device.RuntimePlatform == Device.Android) {
				MainPage = GetMainPageAndroid ();
			}

			// The tracker is started only after InitGoogleAnalytics has filled in its Config, so
			// it starts with the tracking id, app details and installer id.
			GoogleAnalytics.Current.InitTracker ();
        }

		/// <summary>
		/// Raises the start event.
		/// </summary>
		protected override async void OnStart ()
		{
			// Handle when your app starts
			if (IsConnected) {
				await LoadUserProfileOnStartup();

				// The profile load is awaited first, then the badges are loaded.
				LoadBadges ();
			}
		}

		/// <summary>
		/// Raises the resume event.
		/// </summary>
		protected override async void OnResume ()
		{
			// Handle when your app resumes

			try
			{
			if (IsConnected)
			{
			// Each of these properties builds a new delegate on every read, and the trailing ()
			// invokes it.
			LoadAllAvailableQuaraToAllergens();

			LoadBadges();

			await LoadUserProfileGlobal();
			}

			SetupPreferences();
			}
			catch (NullReferenceException)
			{
				LogoffAction();
			}
			catch (Exception e)
			{
				GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
				Crashes.TrackError(e);
			}

		}

		/// <summary>
		/// Raises the sleep event.
		/// </summary>
		protected override async void OnSleep()
		{
			try
			{
			if (MySearchAllergens != null)
			{
				// string.Join on an empty list stores "", which SetupPreferences reads back as an
				// empty list.
				Settings.SearchAllergens = string.Join(",", MySearchAllergens);
			}
			}
			catch (Exception e)
			{
				GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
				Crashes.TrackError(e);
			}
		}

		/// <summary>
		/// Setups the preferences.
		/// </summary>
		void SetupPreferences()
		{
			if (QuaraToAppSettings == null) {
				QuaraToAppSettings = new AEAppSettings ();
				QuaraToAppSettings.BaseUrl = ApiBaseUrl;
			}
			QuaraToAppSettings.SkipRegistration = Settings.SkipRegistration;
			QuaraToAppSettings.BearerAccessToken = Settings.BearerAccessToken;
			QuaraToAppSettings.RadiusSelected = Settings.RadiusSelected;

			// The stored value is the comma-joined list written by OnSleep or
			// SaveMySearchAllergens. For example, "Peanut,Milk," trims to "Peanut,Milk" and gives
			// ["Peanut", "Milk"], while "," trims to empty and gives an empty list.
			if (Settings.SearchAllergens.Length > 0)
			{
				var tempString = Settings.SearchAllergens.TrimEnd(',');
				if (!string.IsNullOrEmpty(tempString))
				{
			    // Split on a non-empty string always returns at least one entry. Empty entries
			    // between doubled commas, as in "a,,b", are kept.
			    List<string> savedSearchAllergens = new List<string>(tempString.Split(',').ToList());
			    if (savedSearchAllergens != null && savedSearchAllergens.Count > 0)
			    {
			        MySearchAllergens = savedSearchAllergens;
			    }
				}
				else
				{
					MySearchAllergens = new List<string>();
				}
			}
			else
			{
			    MySearchAllergens = new List<string>();
			}
		}

		/// <summary>
		/// Inits the social.
		/// </summary>
		void InitSocial()
		{
			FacebookOAuthSettings = new OAuthSettings (
				"facebook",
				"", // Client ID
				"", // Authorize URL
				"", // AccessTokenUrl
				""); // Redirect URL

			TwitterOAuthSettings = new OAuthSettings (
				"twitter",
				"", // Client ID
				"", // Authorize URL
				"", // AccessTokenUrl
				""); // Redirect URL
		}

		/// <summary>
		/// Inits the google analytics.
		/// </summary>
		void InitGoogleAnalytics()
		{

			GAServiceManager.Current.PayloadSent +=
				(s, ev) => System.Diagnostics.Debug.WriteLine("[Analytics] Payload sent!");

			GAServiceManager.Current.PayloadFailed +=
				(s, ev) => System.Diagnostics.Debug.WriteLine("[Analytics] Payload error!");

			GAServiceManager.Current.PayloadMalformed +=
				(s, ev) => System.Diagnostics.Debug.WriteLine("[Analytics] Payload malformed!");


			GoogleAnalytics.Current.Config.TrackingId = ConstValues.GA_TRACKING_ID;

			GoogleAnalytics.Current.Config.AppId = "com.quarato.quarato";
			GoogleAnalytics.Current.Config.AppName = "QuaraTo";
			GoogleAnalytics.Current.Config.AppVersion = ConstValues.VERSION_NUMBER;
			GoogleAnalytics.Current.Config.ServiceCategoryName = "App";

			GoogleAnalytics.Current.Config.InstallMessage = "install";
			GoogleAnalytics.Current.Config.StartMessage = "start";
			GoogleAnalytics.Current.Config.AppInstallerId = Settings.GAAppInstallerId;

			GoogleAnalytics.Current.Config.ReportUncaughtExceptions = true;
		}


		static object _SyncRoot = new object(); 

		static volatile QuaraToApp _Instance;

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static QuaraToApp Instance
		{
			get
			{
				if (_Instance == null)
				{
					lock (_SyncRoot)
					{
					}
				}
				return _Instance;
			}
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		void Init()
		{
			UrlSubDomain = ConstValues.REDIRECT_URL;
			UrlApiSubDomain = ConstValues.REDIRECT_API_URL;
			ApiBaseUrl = (System.Environment.GetEnvironmentVariable ("QUARATO_API_URL") ?? string.Format (ConstValues.SERVER_BASE_URL, UrlApiSubDomain)).TrimEnd ('/');
			GeocodeBaseUrl = (System.Environment.GetEnvironmentVariable ("QUARATO_GEOCODE_URL") ?? "https://maps.googleapis.com").TrimEnd ('/');
		}

		/// <summary>
		/// Inits the services.
		/// </summary>
		/// <returns>The services.</returns>
		async Task InitServices()
		{
			AllergenService = Resolver.Resolve<IAllergenService> ();
			ProfileService = Resolver.Resolve<IProfileService> ();
			AccountService = Resolver.Resolve<IAccountService> ();
			BadgeService = Resolver.Resolve<IBadgeService> ();
		}

		/// <summary>
		/// Registers the pages.
		/// </summary>
		void RegisterPages()
		{
			ViewFactory.Register<ProfilePage, ProfileViewModel>();
			ViewFactory.Register<SearchPage, SearchViewModel>();
			ViewFactory.Register<RestaurantDetailPage, RestaurantDetailViewModel>();
			ViewFactory.Register<RateRestaurantPage, RateRestaurantViewModel>();
			ViewFactory.Register<MorePage, MoreViewModel>();
			ViewFactory.Register<LoginLandingPage, LoginLandingViewModel>();
			ViewFactory.Register<FacebookLoginPage, FacebookLoginViewModel>();
			ViewFactory.Register<TwitterLoginPage, TwitterLoginViewModel>();
			ViewFactory.Register<AELoginPage, AELoginViewModel>();
			ViewFactory.Register<RegisterUserPage, RegisterUserViewModel>();
			ViewFactory.Register<AllergensIntolerancesPage, AllergensIntolerancesViewModel>();
			ViewFactory.Register<QuaraToUserPage, UserViewModel>();
			ViewFactory.Register<ForgotPasswordPage, ForgotPasswordViewModel>();
			ViewFactory.Register<OtherAllergensPage, OtherAllergensViewModel>();
			ViewFactory.Register<OtherAllergensForProfilePage, OtherAllergensForProfileViewModel>();
			ViewFactory.Register<OtherAllergensForAndroidPage, OtherAllergensForAndroidViewModel>();
			ViewFactory.Register<CameraPage, CameraViewModel>();
			ViewFactory.Register<BadgePopup, BadgeDetailsViewModel>();
		}

		/// <summary>
		/// Gets the main page ios.
		/// </summary>
		/// <returns>The main page ios.</returns>
		Page GetMainPageIOS()
		{
			// SetupPreferences must run first: it creates QuaraToAppSettings, which the location
			// setup and the start-tab choice below both use.
			SetupPreferences ();

			// Pages must be registered before ViewFactory.CreatePage is called for their view
			// models. Only the listing page differs between iOS and Android.
			RegisterPages ();
			ViewFactory.Register<RestaurantListingPage, RestaurantListingViewModel2>();

			exTabbedPage = new ExtendedTabbedPage {
				Title = "QuaraTo",
				SwipeEnabled = false,
				TintColor = Color.FromHex ("B81920"),
			};

			// Every INavigationService that is resolved wraps the navigation of the tabbed page.
			Resolver.Resolve<IDependencyContainer>().Register<INavigationService>(t => {
				return new NavigationService(exTabbedPage.Navigation);
			});

			LostOurNav = new ViewModelNavigation (exTabbedPage.Navigation);
			LostOurNavigation = exTabbedPage.Navigation;

			myProfilePage = ViewFactory.CreatePage (typeof(ProfileViewModel)) as Page;
			myProfilePage.Icon = (FileImageSource)Device.OnPlatform ("tabbar_myprofile.png", "tabbar_myprofile.png", "Images/tabbar_myprofile.png");
			myProfilePage.Title = "Profile";
			myProfileNavigationPage = new NavigationPage (myProfilePage);
			myProfileNavigationPage.Title = "Profile";
			myProfileNavigationPage.BarBackgroundColor = GeneralStyleKitForRestarantListing.BarBackgroundColor;
			myProfileNavigationPage.BarTextColor = Color.White;

			searchPage = ViewFactory.CreatePage (typeof(SearchViewModel)) as Page;
			searchPage.Icon = (FileImageSource)Device.OnPlatform ("tabbar_search.png", "tabbar_search.png", "Images/tabbar_search.png");

			searchNavigationPage = new NavigationPage (searchPage);
			searchNavigationPage.Title = "Search";
			searchNavigationPage.BarBackgroundColor = GeneralStyleKitForRestarantListing.BarBackgroundColor;
			searchNavigationPage.BarTextColor = Color.White;

			morePage = ViewFactory.CreatePage (typeof(MoreViewModel)) as Page;
			morePage.Icon = (FileImageSource)Device.OnPlatform ("tabbar_more.png", "tabbar_more.png", "Images/tabbar_more.png");

			exTabbedPage.Children.Add(myProfileNavigationPage);
			exTabbedPage.Children.Add(searchNavigationPage);
			exTabbedPage.Children.Add(morePage);

			exTabbedPage.Children [0].Icon = (FileImageSource)Device.OnPlatform ("tabbar_myprofile.png", "tabbar_myprofile.png", "Images/tabbar_myprofile.png");
			exTabbedPage.Children [1].Icon = (FileImageSource)Device.OnPlatform ("tabbar_search.png", "tabbar_search.png", "Images/tabbar_search.png");

			exTabbedPage.CurrentPageChanging += () => {
			};

			exTabbedPage.CurrentPageChanged += () => {
			};

			// The geolocator reports a new position after at least 30 seconds and 5000 metres of
			// movement.
			QuaraToAppSettings.MinTimeChange = 30;
			QuaraToAppSettings.MinDistanceChange = 5000;
			// Location starts as unavailable and is set to available only when the device both
			// supports geolocation and has it enabled. Each later position update sets it back to
			// available, and each position error clears it.
			QuaraToAppSettings.IsLocationAvailable = false;

			IGeolocator locator = CrossGeolocator.Current;

			if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
			{
				QuaraToAppSettings.IsLocationAvailable = true;
			}

			locator.PositionChanged += (object sender, PositionEventArgs e) =>
			{
				UpdateLastKnownPosition(e.Position);
			};

			locator.PositionError += (object sender, PositionErrorEventArgs e) =>
			{
				QuaraToAppSettings.IsLocationAvailable = false;
			};

			// Listening is started only once, even if another page has already started it.
			if (!locator.IsListening)
			{
				locator.StartListeningAsync(TimeSpan.FromSeconds(QuaraToAppSettings.MinTimeChange), QuaraToAppSettings.MinDistanceChange);
			}

			//checking here to see if we skipped reg before
			if (QuaraToAppSettings.SkipRegistration)
			{
				exTabbedPage.CurrentPage = searchNavigationPage;
			}
			else
			{
				exTabbedPage.CurrentPage = myProfileNavigationPage;
			}

			return exTabbedPage;
		}

		/// <summary>
		/// Gets the main page android.
		/// </summary>
		/// <returns>The main page android.</returns>
		Page GetMainPageAndroid()
		{
			SetupPreferences ();

			RegisterPages ();
			ViewFactory.Register<RestaurantListingPageAndroid, RestaurantListingViewModel2>();

			QuaraToAppSettings.MinTimeChange = 30;
			QuaraToAppSettings.MinDistanceChange = 5000;
			QuaraToAppSettings.IsLocationAvailable = false;

			IGeolocator locator = CrossGeolocator.Current;

			if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
			{
				QuaraToAppSettings.IsLocationAvailable = true;
			}

			locator.PositionChanged += (object sender, PositionEventArgs e) =>
			{
				UpdateLastKnownPosition(e.Position);
			};

			locator.PositionError += (object sender, PositionErrorEventArgs e) =>
			{
				QuaraToAppSettings.IsLocationAvailable = false;
			};

			if (!locator.IsListening)
			{
				locator.StartListeningAsync(TimeSpan.FromSeconds(QuaraToAppSettings.MinTimeChange), QuaraToAppSettings.MinDistanceChange);
			}

			mainPage = new NavigationPage();
			mainPageAndroid = new AEMasterDetail();

			// On Android, navigation goes through the master-detail page rather than a tabbed
			// page.
			Resolver.Resolve<IDependencyContainer>().Register<INavigationService>(t => {
				return new NavigationService(mainPageAndroid.Navigation);
			});

			LostOurNav = new ViewModelNavigation (mainPageAndroid.Navigation);
			LostOurNavigation = mainPageAndroid.Navigation;

			return mainPageAndroid;
		}

		/// <summary>
		/// Keeps the position as the last known one.
		/// </summary>
		/// <param name="position">Position.</param>
		async void UpdateLastKnownPosition(Position position)
		{
			try
			{
				Settings.LastKnownLatitude = position.Latitude;
				Settings.LastKnownLongitude = position.Longitude;
			}
			catch (Exception )
			{
			}
			finally
			{
				// The finally block marks location as available after every position update, even
				// when saving the coordinates throws.
				QuaraToAppSettings.IsLocationAvailable = true;
			}
		}

		/// <summary>
		/// Loads the user profile on startup.
		/// </summary>
		/// <returns>The user profile on startup.</returns>
		public static async Task LoadUserProfileOnStartup()
		{
			try
			{
			// This only runs with a stored token and no cached profile, so repeated calls make no
			// request once AEUserProfile is set.
			if (!string.IsNullOrEmpty(QuaraToAppSettings.BearerAccessToken) && AEUserProfile == null)
			{
				var profileJson = await QuaraToApp.ProfileService.GetProfileAsync(QuaraToAppSettings.BearerAccessToken, "", new CancellationToken(false));
				ProfileDto tempProfileDto = JOjbectToDtoConverter.ConvertToProfile(profileJson);

				AEUserProfile = tempProfileDto;

				MyProfileAllergens = new List<string>();

				var savedProfile = DtoToModelConverter.ConvertToUserProfileViewModel(tempProfileDto);
				if (savedProfile.AllergensList != null && savedProfile.AllergensList.Count > 0)
				{
					// The full allergen list is fetched here if needed, because the order filter
					// below relies on it.
					if(QuaraToApp.QuaraToAllergensAll == null) {
						QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await QuaraToApp.AllergenService.GetAllergensAsync(""));
					} 
							
					foreach (var allergen in savedProfile.AllergensList)
					{
						MyProfileAllergens.Add(allergen.AllergenName);

						// Allergens whose entry in the full list has order 999999 are added to the
						// profile list only, never to the search list. When
						// Settings.SearchAllergensOverride is set, the search list is left as
						// restored by SetupPreferences.
						if (QuaraToApp.QuaraToAllergensAll != null && QuaraToApp.QuaraToAllergensAll.data.Where(x => x.order != 999999 && x.name == allergen.AllergenName).Any() && !Settings.SearchAllergensOverride && !MySearchAllergens.Contains(allergen.AllergenName))
						{
							// This appends to the list that SetupPreferences restored in the
							// constructor, so MySearchAllergens is already non-null here; a name
							// restored from the last run is not added again.
							MySearchAllergens.Add(allergen.AllergenName);
						}
					}
				}
			}
			}
			catch (Exception e)
			{
				GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
				Crashes.TrackError(e);
			}
		}

		/// <summary>
		/// Loads the user profile global.
		/// </summary>
		/// <returns>The user profile global.</returns>
		public static async Task LoadUserProfileGlobal()
		{
			try
			{
			if (!string.IsNullOrEmpty(QuaraToAppSettings.BearerAccessToken) && AEUserProfile == null)
			{
				var profileJson = await QuaraToApp.ProfileService.GetProfileAsync(QuaraToAppSettings.BearerAccessToken, "", new CancellationToken(false));
				ProfileDto tempProfileDto = JOjbectToDtoConverter.ConvertToProfile(profileJson);

				AEUserProfile = tempProfileDto;

				// The allergen lists are rebuilt only right after a login. Clearing DidJustLogIn
				// below stops later calls from rebuilding them again.
				if (QuaraToAppSettings.DidJustLogIn)
				{
					MyProfileAllergens = new List<string>();
					MySearchAllergens = new List<string>();

				var savedProfile = DtoToModelConverter.ConvertToUserProfileViewModel(tempProfileDto);
				if (savedProfile.AllergensList != null && savedProfile.AllergensList.Count > 0)
				{
					foreach (var allergen in savedProfile.AllergensList)
					{
						MyProfileAllergens.Add(allergen.AllergenName);

						if(QuaraToApp.QuaraToAllergensAll == null) {
							QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await QuaraToApp.AllergenService.GetAllergensAsync(""));
						} 

						// This uses the same order 999999 exclusion as LoadUserProfileOnStartup,
						// but without the SearchAllergensOverride check.
						if (QuaraToApp.QuaraToAllergensAll != null && QuaraToApp.QuaraToAllergensAll.data.Where(x => x.order != 999999 && x.name == allergen.AllergenName).Any())
						{
							MySearchAllergens.Add(allergen.AllergenName);
						}
					}
				}

					QuaraToAppSettings.DidJustLogIn = false;
					Settings.LoggedInUserName = savedProfile.Username;
				}
			}
			}
			catch (Exception e)
			{
				GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
				Crashes.TrackError(e);
			}
		}


		/// <summary>
		/// Gets the load all available QuaraTo allergens.
		/// </summary>
		/// <value>The load all available QuaraTo allergens.</value>
		public static Action LoadAllAvailableQuaraToAllergens
		{
			get
			{
				return async () =>
				{
					if(QuaraToApp.QuaraToAllergensAll == null) {
						QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await QuaraToApp.AllergenService.GetAllergensAsync(""));
					}

					return;
				};
			}
		}

		/// <summary>
		/// Gets the load badges.
		/// </summary>
		/// <value>The load badges.</value>
		public static Action LoadBadges
		{
			get
			{
				return async () => {
					try
					{
					if(QuaraToApp.QuaraToBadgesAll == null) {
						JObject badgesJson = await QuaraToApp.BadgeService.GetAllBadgesAsync();
						// A null response leaves QuaraToBadgesAll null, so the next call fetches
						// the badges again.
						if(badgesJson != null) QuaraToApp.QuaraToBadgesAll = JOjbectToDtoConverter.ConvertToBadgesData(badgesJson);
					}
					}
					catch (Exception e)
					{
						GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
						Crashes.TrackError(e);
					}
				};
			}
		}

		/// <summary>
		/// Gets the save my search allergens.
		/// </summary>
		/// <value>The save my search allergens.</value>
		public static Action SaveMySearchAllergens
		{
			get
			{
				return async () =>
				{
					// Unlike OnSleep, an empty or null list leaves the stored value unchanged.
					if (QuaraToApp.MySearchAllergens != null && QuaraToApp.MySearchAllergens.Count > 0)
					{
						Settings.SearchAllergens = string.Join(",", QuaraToApp.MySearchAllergens);
					}
				};
			}
		}

		/// <summary>
		/// Gets the logoff action.
		/// </summary>
		/// <value>The logoff action.</value>
		public static Action LogoffAction
		{
			get
			{
				return () => {

					try
					{
					// The lists are cleared in place rather than replaced, so any other holder of
					// the same list instance sees it empty.
					if (MyProfileAllergens != null)
					{
						MyProfileAllergens.Clear();
					}
					if (MySearchAllergens != null)
					{
					MySearchAllergens.Clear();
					}

					// Dropping the cached allergen list and profile lets the load methods fetch
					// them again, since they only fetch while these are null.
					QuaraToAllergensAll = null;
					AEUserProfile = null;
					QuaraToAppSettings.BearerAccessToken = "";
					QuaraToAppSettings.SkipRegistration = false;
					Settings.SkipRegistration = false;
					Settings.BearerAccessToken = "";
					Settings.SearchAllergens = "";
					// This resets the radius to its logged-out default. SetupPreferences copies it
					// into QuaraToAppSettings on the next resume.
					Settings.RadiusSelected = ConstValues.DEFAULT_SEARCH_RADIUS;
					Settings.LoggedInUserName = "";

					LoginLandingPageIsActive = false;


						// Device.OnPlatform takes the iOS action first and the Android action
						// second.
						Device.OnPlatform(
								() => {
									// The Profile tab is selected before both tab stacks are
									// popped to their roots.
									exTabbedPage.CurrentPage = myProfileNavigationPage;
									searchNavigationPage.PopToRootAsync();
									myProfileNavigationPage.PopToRootAsync();
								},
								() => {
									mainPageAndroid.Detail.Navigation.PopToRootAsync(true);
									// On Android the detail page is replaced with a fresh
									// navigation page rooted at the menu's profile page.
									mainPageAndroid.Detail = new NavigationPage(MenuPage.myProfilePage);
								}
							);
						}
					catch (Exception e)
					{
						GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
						Crashes.TrackError(e);
					}

				};
			}
		}


		public static Action GoBackAction
		{
			get
			{
				return () =>
				{
					try
					{
					// This pops a modal page, unlike the two non-modal actions below, which pop
					// the pushed stacks.
					LostOurNav.PopModalAsync(true);
					}
					catch (Exception e)
					{
						GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
						Crashes.TrackError(e);
					}
				};
			}
		}

		public static Action GoBackToSearchPageNonModalAction
		{
			get
			{
				return () =>
				{
					try
					{
						Device.OnPlatform(
							iOS: () => 
							{
								Device.BeginInvokeOnMainThread(async () =>
								{
									// Popping happens on the main thread, and only when the tab's
									// stack has pages.
									if (QuaraToApp.searchNavigationPage.Navigation.NavigationStack.Count > 0)
									{
											QuaraToApp.searchNavigationPage.Navigation.PopAsync(true);
									}
								});
							},
							Android: () => 
							{
								Device.BeginInvokeOnMainThread(async () => {
									// On Android, back navigation pops the detail page's stack,
									// whichever screen started it.
									if(QuaraToApp.mainPageAndroid.Detail.Navigation.NavigationStack.Count > 0)
									{
										QuaraToApp.mainPageAndroid.Detail.Navigation.PopAsync(true);
									}
								});
							}
						);
					}
					catch (Exception e)
					{
						GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
						Crashes.TrackError(e);
					}
				};
			}
		}

		public static Action GoBackToProfilePageNonModalAction
		{
			get
			{
				return () =>
				{
					try
					{
						Device.OnPlatform(
							iOS: () =>
							{
								Device.BeginInvokeOnMainThread(async () =>
								{
									if (QuaraToApp.myProfileNavigationPage.Navigation.NavigationStack.Count > 0)
									{
											QuaraToApp.myProfileNavigationPage.Navigation.PopAsync(true);
									}
								});
							},
							Android: () =>
							{
								Device.BeginInvokeOnMainThread(async () => {
									if (QuaraToApp.mainPageAndroid.Detail.Navigation.NavigationStack.Count > 0)
									{
										QuaraToApp.mainPageAndroid.Detail.Navigation.PopAsync(true);
									}
								});
							}
						);
					}
					catch (Exception e)
					{
						GoogleAnalytics.Current.Tracker.SendException(e.ToString(), false);
						Crashes.TrackError(e);
					}
				};
			}
		}
	}
}
