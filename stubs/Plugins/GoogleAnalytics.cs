// Stand-in for the Plugin.GoogleAnalytics package: the tracker keeps every hit it is sent in
// Tracker.Sent, where a test can read it, instead of posting it to Google Analytics.
using System;
using System.Collections.Generic;

namespace Plugin.GoogleAnalytics
{
	/// <summary>
	/// The analytics entry point: its configuration and its tracker.
	/// </summary>
	public class GoogleAnalytics
	{
		/// <summary>
		/// The one instance the app uses.
		/// </summary>
		public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

		/// <summary>
		/// The settings the tracker starts with.
		/// </summary>
		public TrackerConfig Config { get; } = new TrackerConfig();

		/// <summary>
		/// The tracker that records the hits.
		/// </summary>
		public Tracker Tracker { get; } = new Tracker();

		/// <summary>
		/// Starts the tracker with Config; records a "start" hit with the tracking id and start message.
		/// </summary>
		public void InitTracker()
		{
			Tracker.Add("start " + Config.TrackingId + " " + Config.StartMessage);
		}
	}

	/// <summary>
	/// Tracker settings.
	/// </summary>
	public class TrackerConfig
	{
		/// <summary>Tracking id.</summary>
		public string TrackingId { get; set; }
		/// <summary>Application id.</summary>
		public string AppId { get; set; }
		/// <summary>Application name.</summary>
		public string AppName { get; set; }
		/// <summary>Application version.</summary>
		public string AppVersion { get; set; }
		/// <summary>Service category name.</summary>
		public string ServiceCategoryName { get; set; }
		/// <summary>Message sent on install.</summary>
		public string InstallMessage { get; set; }
		/// <summary>Message sent on start.</summary>
		public string StartMessage { get; set; }
		/// <summary>Id of this installation.</summary>
		public string AppInstallerId { get; set; }
		/// <summary>Whether uncaught exceptions are reported.</summary>
		public bool ReportUncaughtExceptions { get; set; }
	}

	/// <summary>
	/// Records views, events and exceptions.
	/// </summary>
	public class Tracker
	{
		/// <summary>
		/// Every hit sent, oldest first: "view NAME", "event CATEGORY|ACTION|LABEL",
		/// "exception fatal=BOOL DESCRIPTION" or "start TRACKINGID MESSAGE".
		/// </summary>
		public static readonly List<string> Sent = new List<string>();

		internal void Add(string hit)
		{
			lock (Sent)
			{
				Sent.Add(hit);
			}
			GAServiceManager.Current.RaisePayloadSent();
		}

		/// <summary>
		/// Records a page view.
		/// </summary>
		public void SendView(string screenName)
		{
			Add("view " + screenName);
		}

		/// <summary>
		/// Records an event.
		/// </summary>
		public void SendEvent(string category, string action, string label)
		{
			Add("event " + category + "|" + action + "|" + label);
		}

		/// <summary>
		/// Records an exception.
		/// </summary>
		public void SendException(string description, bool isFatal)
		{
			Add("exception fatal=" + isFatal + " " + description);
		}

		/// <summary>
		/// Records a non-fatal exception.
		/// </summary>
		public void SendException(string description)
		{
			SendException(description, false);
		}
	}

	/// <summary>
	/// Reports what became of each payload.
	/// </summary>
	public class GAServiceManager
	{
		/// <summary>
		/// The one instance the app uses.
		/// </summary>
		public static GAServiceManager Current { get; } = new GAServiceManager();

		/// <summary>Raised after a hit was recorded.</summary>
		public event EventHandler PayloadSent;
		/// <summary>Raised when a hit could not be sent (never, here).</summary>
		public event EventHandler PayloadFailed;
		/// <summary>Raised when a hit was malformed (never, here).</summary>
		public event EventHandler PayloadMalformed;

		internal void RaisePayloadSent()
		{
			PayloadSent?.Invoke(this, EventArgs.Empty);
		}
	}
}
