/*
 * Persists user choices, session data and the last known location across launches through
 * Xamarin.Essentials Preferences, with each property wrapping one key. A getter returns the stored
 * value, or the matching default field when the key was never written. Setters write straight
 * through with no cache. Defaults are computed once, when the class is first touched, which
 * matters for the time and GUID defaults.
 */
using System;
using Xamarin.Essentials;
namespace QuaraTo
{
	public static class Settings
	{
		#region Setting Constants

		/// <summary>
		/// Key strings are the storage identity; renaming one makes existing installs read the
		/// default instead of their saved value.
		/// </summary>
		const string SearchAllergensKey = "SearchAllergens";
		const string SearchAllergensOverrideKey = "SearchAllergensOverride";
		const string RadiusSelectedKey = "RadiusSelected";
		const string BearerAccessTokenKey = "BearerAccessToken";
		const string LoggedInUserNameKey = "LoggedInUserName";
		const string SkipRegistrationKey = "SkipRegistration";
		const string LastKnownLatitudeKey = "LastKnownLatitude";
		const string LastKnownLongitudeKey = "LastKnownLongitude";
		const string SearchAllergensLastUpdateKey = "SearchAllergensLastUpdate";
		const string GAAppInstallerIdKey = "GAAppInstallerId";
		const string RateMyAppPresentedKey = "RateMyAppPresented";
		const string RateMyAppChoiceKey = "RateMyAppChoice";
		const string RateMyAppDateKey = "RateMyAppDate";
		const string AllergyAdVisibleKey = "AllergyAdVisible";
		const string AllergyAdURLKey = "AllergyAdURL";
		#endregion

		/// <summary>
		/// An empty string is returned until a value is stored.
		/// </summary>
		static readonly string SearchAllergensDefault = string.Empty;
		public static string SearchAllergens
		{
			get => Preferences.Get(SearchAllergensKey, SearchAllergensDefault);
			set => Preferences.Set(SearchAllergensKey, value);
		}

		static readonly bool SearchAllergensOverrideDefault = false;
		public static bool SearchAllergensOverride
		{
			get => Preferences.Get(SearchAllergensOverrideKey, SearchAllergensOverrideDefault);
			set => Preferences.Set(SearchAllergensOverrideKey, value);
		}

		/// <summary>
		/// The default comes from ConstValues, so changing that constant affects only users who
		/// never stored a radius.
		/// </summary>
		static readonly string RadiusSelectedDefault = ConstValues.DEFAULT_SEARCH_RADIUS;
		public static string RadiusSelected
		{
			get => Preferences.Get(RadiusSelectedKey, RadiusSelectedDefault);
			set => Preferences.Set(RadiusSelectedKey, value);
		}

		static readonly string BearerAccessTokenDefault = string.Empty;
		public static string BearerAccessToken
		{
			get => Preferences.Get(BearerAccessTokenKey, BearerAccessTokenDefault);
			set => Preferences.Set(BearerAccessTokenKey, value);
		}

		static readonly string LoggedInUserNameDefault = string.Empty;
		public static string LoggedInUserName
		{
			get => Preferences.Get(LoggedInUserNameKey, LoggedInUserNameDefault);
			set => Preferences.Set(LoggedInUserNameKey, value);
		}

		static readonly bool SkipRegistrationDefault = false;
		public static bool SkipRegistration
		{
			get => Preferences.Get(SkipRegistrationKey, SkipRegistrationDefault);
			set => Preferences.Set(SkipRegistrationKey, value);
		}

		static bool RateMyAppPresentedDefault = false;
		public static bool RateMyAppPresented {
			get => Preferences.Get (RateMyAppPresentedKey, RateMyAppPresentedDefault);
			set => Preferences.Set (RateMyAppPresentedKey, value);
		}

		static bool RateMyAppChoiceDefault = false;
		public static bool RateMyAppChoice {
			get => Preferences.Get (RateMyAppChoiceKey, RateMyAppChoiceDefault);
			set => Preferences.Set (RateMyAppChoiceKey, value);
		}

		/// <summary>
		/// The date is stored as a plain string, so callers get back exactly the format they wrote;
		/// empty means nothing was stored.
		/// </summary>
		static string RateMyAppDateDefault = string.Empty;
		public static string RateMyAppDate {
			get => Preferences.Get (RateMyAppDateKey, RateMyAppDateDefault);
			set => Preferences.Set (RateMyAppDateKey, value);
		}

		static bool AllergyAdVisibleDefault = false;
		public static bool AllergyAdVisible {
			get => Preferences.Get (AllergyAdVisibleKey, AllergyAdVisibleDefault);
			set => Preferences.Set (AllergyAdVisibleKey, value);
		}

		static string AllergyAdURLDefault = string.Empty;
		public static string AllergyAdURL {
			get => Preferences.Get (AllergyAdURLKey, AllergyAdURLDefault);
			set => Preferences.Set (AllergyAdURLKey, value);
		}

		/// <summary>
		/// Zero is returned until a location is stored, and zero is also a real coordinate on the
		/// equator or the prime meridian.
		/// </summary>
		static readonly double LastKnownLatitudeDefault = 0;
		public static double LastKnownLatitude
		{
			get => Preferences.Get(LastKnownLatitudeKey, LastKnownLatitudeDefault);
			set => Preferences.Set(LastKnownLatitudeKey, value);
		}

		static readonly double LastKnownLongitudeDefault = 0;
		public static double LastKnownLongitude
		{
			get => Preferences.Get(LastKnownLongitudeKey, LastKnownLongitudeDefault);
			set => Preferences.Set(LastKnownLongitudeKey, value);
		}

		/// <summary>
		/// UtcNow is captured once, at first use of the class. An unset value therefore reads as
		/// that moment, which differs on every launch.
		/// </summary>
		static readonly DateTime SearchAllergensLastUpdateDefault = DateTime.UtcNow;
		public static DateTime SearchAllergensLastUpdate
		{
			get => Preferences.Get(SearchAllergensLastUpdateKey, SearchAllergensLastUpdateDefault);
			set => Preferences.Set(SearchAllergensLastUpdateKey, value);
		}

		/// <summary>
		/// A new GUID is made each time the process starts, and the getter never saves it. Until
		/// this property is assigned, each launch returns a different id, while a single run keeps
		/// the same one.
		/// </summary>
		static readonly string GAAppInstallerIdDefault = Guid.NewGuid().ToString();
		public static string GAAppInstallerId
		{
			get => Preferences.Get(GAAppInstallerIdKey, GAAppInstallerIdDefault);
			set => Preferences.Set(GAAppInstallerIdKey, value);
		}
        /// <summary>
        /// Reading and writing share one literal key instead of a constant, and the value defaults
        /// to false.
        /// </summary>
        public static bool IsLoggedInWithApple
        {
            get => Preferences.Get("IsLoggedInWithApple", false);
            set => Preferences.Set("IsLoggedInWithApple", value);
        }
    }
}
