/*
 * Plain holder pairing a restaurant view model with a badge view model.
 */
using Xamarin.Forms;

namespace QuaraTo
{
    public class BadgeRestaurantModel
    {
        public RestaurantViewModel Restaurant { get; set; }
        public BadgeViewModel Badge { get; set; }
        public BadgeRestaurantModel()
        {
        }
    }
}
