/*
 * Empty class with a parameterless constructor and nothing else.
 */
namespace QuaraTo
{
    public class RestaurantReviewModel
    {
        public RestaurantReviewModel()
        {
        }
    }
}
