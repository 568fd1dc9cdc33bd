// Stand-in for the Plugin.Geolocator package: the phone's GPS. It is available and reports a position
// only when the QUARATO_GPS_POSITION environment variable holds one as "lat,lon" (invariant culture).
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
	/// <summary>
	/// A place on Earth in degrees.
	/// </summary>
	public class Position
	{
		/// <summary>Latitude in degrees.</summary>
		public double Latitude { get; set; }
		/// <summary>Longitude in degrees.</summary>
		public double Longitude { get; set; }
	}

	/// <summary>
	/// Carries a new position.
	/// </summary>
	public class PositionEventArgs : EventArgs
	{
		/// <summary>Wraps position.</summary>
		public PositionEventArgs(Position position)
		{
			Position = position;
		}

		/// <summary>The new position.</summary>
		public Position Position { get; }
	}

	/// <summary>
	/// Tells that the position could not be found.
	/// </summary>
	public class PositionErrorEventArgs : EventArgs
	{
	}

	/// <summary>
	/// The GPS.
	/// </summary>
	public interface IGeolocator
	{
		/// <summary>Whether the phone has a GPS.</summary>
		bool IsGeolocationAvailable { get; }
		/// <summary>Whether the GPS is switched on.</summary>
		bool IsGeolocationEnabled { get; }
		/// <summary>Whether positions are being reported.</summary>
		bool IsListening { get; }
		/// <summary>Raised with each new position.</summary>
		event EventHandler<PositionEventArgs> PositionChanged;
		/// <summary>Raised when the position cannot be found.</summary>
		event EventHandler<PositionErrorEventArgs> PositionError;
		/// <summary>Starts reporting positions.</summary>
		Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance);
	}
}

namespace Plugin.Geolocator
{
	using Plugin.Geolocator.Abstractions;

	/// <summary>
	/// Gives the GPS.
	/// </summary>
	public static class CrossGeolocator
	{
		/// <summary>
		/// The one instance the app uses.
		/// </summary>
		public static IGeolocator Current { get; } = new GeolocatorImplementation();
	}

	/// <summary>
	/// A GPS whose fix is QUARATO_GPS_POSITION, read at each use.
	/// </summary>
	public class GeolocatorImplementation : IGeolocator
	{
		EventHandler<PositionEventArgs> positionChanged;

		/// <summary>True when QUARATO_GPS_POSITION holds a position.</summary>
		public bool IsGeolocationAvailable => Fix() != null;

		/// <summary>True when QUARATO_GPS_POSITION holds a position.</summary>
		public bool IsGeolocationEnabled => Fix() != null;

		/// <summary>Whether StartListeningAsync has run.</summary>
		public bool IsListening { get; private set; }

		/// <summary>
		/// Raised with the fix when listening starts. A handler added while already listening
		/// is given the current fix at once, as a running GPS keeps reporting it.
		/// </summary>
		public event EventHandler<PositionEventArgs> PositionChanged
		{
			add
			{
				positionChanged += value;
				var fix = IsListening ? Fix() : null;
				if (fix != null)
				{
					value(this, new PositionEventArgs(fix));
				}
			}
			remove
			{
				positionChanged -= value;
			}
		}

		/// <summary>Never raised: a missing fix is reported as no GPS.</summary>
		public event EventHandler<PositionErrorEventArgs> PositionError;

		/// <summary>
		/// Starts listening and reports the fix, if any, through PositionChanged.
		/// </summary>
		public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance)
		{
			IsListening = true;
			var fix = Fix();
			if (fix != null)
			{
				positionChanged?.Invoke(this, new PositionEventArgs(fix));
			}
			return Task.FromResult(true);
		}

		static Position Fix()
		{
			var parts = (Environment.GetEnvironmentVariable("QUARATO_GPS_POSITION") ?? "").Split(',');
			if (parts.Length == 2
				&& double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
				&& double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
			{
				return new Position { Latitude = lat, Longitude = lon };
			}
			return null;
		}
	}
}
