// Stand-in for the Xamarin.Forms.Maps package: a map view that keeps its pins and region but draws
// nothing, and a Geocoder that stands in for the phone's and finds nothing, so the app falls back to
// its own lookup.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
	/// <summary>
	/// A place on Earth in degrees.
	/// </summary>
	public struct Position
	{
		/// <summary>Makes a position.</summary>
		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		/// <summary>Latitude in degrees.</summary>
		public double Latitude { get; }
		/// <summary>Longitude in degrees.</summary>
		public double Longitude { get; }
	}

	/// <summary>
	/// A length on the map.
	/// </summary>
	public struct Distance
	{
		const double MetersPerMile = 1609.344;

		Distance(double meters)
		{
			Meters = meters;
		}

		/// <summary>Length in metres.</summary>
		public double Meters { get; }

		/// <summary>A distance of the given miles.</summary>
		public static Distance FromMiles(double miles)
		{
			return new Distance(miles * MetersPerMile);
		}
	}

	/// <summary>
	/// The region a map shows.
	/// </summary>
	public class MapSpan
	{
		MapSpan(Position center, Distance radius)
		{
			Center = center;
			Radius = radius;
		}

		/// <summary>Centre of the region.</summary>
		public Position Center { get; }
		/// <summary>Distance from the centre to the region's edge.</summary>
		public Distance Radius { get; }

		/// <summary>The region of the given radius around center.</summary>
		public static MapSpan FromCenterAndRadius(Position center, Distance radius)
		{
			return new MapSpan(center, radius);
		}
	}

	/// <summary>
	/// Kind of pin.
	/// </summary>
	public enum PinType
	{
		/// <summary>A place.</summary>
		Place
	}

	/// <summary>
	/// A marker on the map.
	/// </summary>
	public class Pin
	{
		/// <summary>Kind of pin.</summary>
		public PinType Type { get; set; }
		/// <summary>Where the pin stands.</summary>
		public Position Position { get; set; }
		/// <summary>Title of the pin.</summary>
		public string Label { get; set; }
		/// <summary>Address shown with the pin.</summary>
		public string Address { get; set; }
	}

	/// <summary>
	/// A map view.
	/// </summary>
	public class Map : View
	{
		/// <summary>Bindable property for IsShowingUser.</summary>
		public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

		/// <summary>Whether the user's own position is shown.</summary>
		public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }

		/// <summary>The pins on the map.</summary>
		public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

		/// <summary>The region last moved to.</summary>
		public MapSpan VisibleRegion { get; private set; }

		/// <summary>Shows the given region.</summary>
		public void MoveToRegion(MapSpan mapSpan)
		{
			VisibleRegion = mapSpan;
			OnPropertyChanged(nameof(VisibleRegion));
		}
	}

	/// <summary>
	/// The phone's geocoder.
	/// </summary>
	public class Geocoder
	{
		/// <summary>Positions for an address: none, as the phone's geocoder finds nothing here.</summary>
		public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
		{
			return Task.FromResult(Enumerable.Empty<Position>());
		}
	}
}
