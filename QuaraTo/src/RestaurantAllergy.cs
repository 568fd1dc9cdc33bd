using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// Named unlike its file; pairs a rating string with an image.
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
