using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace QuaraTo
{
    /// <summary>
    /// The map of RestaurantDetailPage (MyMap). On Android its renderer shows RestaurantPin, the
    /// restaurant's own pin, and centres on it.
    /// </summary>
    public class CustomMap : Map
    {
        /// <summary>
        /// The bindable property behind RestaurantPin.
        /// </summary>
        public static readonly BindableProperty RestaurantPinProperty = BindableProperty.Create(nameof(RestaurantPin), typeof(Pin), typeof(CustomMap), null);

        /// <summary>
        /// Gets or sets the restaurant's pin.
        /// </summary>
        public Pin RestaurantPin
        {
            get { return (Pin)GetValue(RestaurantPinProperty); }
            set { SetValue(RestaurantPinProperty, value); }
        }
    }
}
