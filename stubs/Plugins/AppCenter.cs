// Stand-in for the Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes
// packages: Start keeps the services it is given and Crashes keeps every error it is sent in
// Crashes.Errors, where a test can read it.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
	/// <summary>
	/// Starts the App Center services.
	/// </summary>
	public static class AppCenter
	{
		/// <summary>
		/// The services named by the last Start call.
		/// </summary>
		public static readonly List<Type> StartedServices = new List<Type>();

		/// <summary>
		/// The app secret given to the last Start call.
		/// </summary>
		public static string AppSecret { get; private set; }

		/// <summary>
		/// Starts the given services with the app secret.
		/// </summary>
		public static void Start(string appSecret, params Type[] services)
		{
			AppSecret = appSecret;
			StartedServices.Clear();
			StartedServices.AddRange(services);
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	/// <summary>
	/// The analytics service; the app only names its type when starting App Center.
	/// </summary>
	public static class Analytics
	{
	}
}

namespace Microsoft.AppCenter.Crashes
{
	/// <summary>
	/// The crash reporting service.
	/// </summary>
	public static class Crashes
	{
		/// <summary>
		/// Every error tracked, oldest first.
		/// </summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>
		/// Records a handled error.
		/// </summary>
		public static void TrackError(Exception exception)
		{
			lock (Errors)
			{
				Errors.Add(exception);
			}
		}
	}
}
