/*
 * Reservation details for a restaurant; ConvertToOpenTableViewModel fills only ReservationUrl.
 */
namespace QuaraTo
{
    public class OpenTableDetailsViewModel : ViewModel
    {
        public string _id { get; set; }
        public string metroName { get; set; }
        public string neighborhoodName { get; set; }
        public string phone { get; set; }
        public string restaurantName { get; set; }
        public string url { get; set; }


        string _reservationUrl;
        public string ReservationUrl
        {
            get { return _reservationUrl; }
            set
            {
                // Goes through the base class's SetProperty, unlike the plain auto-properties
                // above.
                SetProperty(ref _reservationUrl, value);
            }

        }
    }
}
