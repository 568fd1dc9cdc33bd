using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// Pairs a rating string with an image.
    /// </summary>
    public class RestaurantAllergy
    {
        public RestaurantAllergy()
        {
        }

        public string AllergyRating { get; set; }
        public FileImageSource AllergyFileSource { get; set; }
    }
}
