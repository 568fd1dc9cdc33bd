using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// One restaurant's detail page. The actions of its buttons run through the restaurant's own
    /// commands, whose ParentListingViewModel raises the messages this view model passes on.
    /// </summary>
    public class RestaurantDetailViewModel : ViewModel
    {
        private RestaurantViewModel _restaurant;
        private RestaurantListingViewModel2 _wiredListing;
        private string _addressText;
        private string _directionsText;
        private List<BadgeRestaurantModel> _badges;
        private Command _shareCommand;

        /// <summary>
        /// Gets or sets the restaurant shown.
        /// </summary>
        public RestaurantViewModel Restaurant
        {
            get { return _restaurant; }
            set
            {
                SetProperty(ref _restaurant, value);
                if (value != null)
                {
                    AddressText = string.Format("{0}\n{1}, {2} {3}", value.AddressLine1, value.AddressCity, value.AddressState, value.AddressPostalCode);
                    Badges = (value.BadgeLinks ?? new List<string>()).Select(name => new BadgeRestaurantModel
                    {
                        Restaurant = value,
                        Badge = value.Badges?.FirstOrDefault(b => b.Name == name) ?? new BadgeViewModel { Name = name }
                    }).ToList();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the restaurant is fetched again by id when the page appears.
        /// </summary>
        public bool RequireRefesh { get; set; }

        /// <summary>
        /// Gets or sets the address as shown on the page and the map pin.
        /// </summary>
        public string AddressText
        {
            get { return _addressText; }
            set { SetProperty(ref _addressText, value); }
        }

        /// <summary>
        /// Gets or sets the one-line address for directions.
        /// </summary>
        public string DirectionsText
        {
            get { return _directionsText; }
            set { SetProperty(ref _directionsText, value); }
        }

        /// <summary>
        /// Gets or sets the restaurant's badges, each paired with the restaurant for the popup.
        /// </summary>
        public List<BadgeRestaurantModel> Badges
        {
            get { return _badges; }
            set { SetProperty(ref _badges, value); }
        }

        /// <summary>
        /// Gets or sets the rating flow's completion source when the page was opened from it.
        /// </summary>
        public TaskCompletionSource<bool> TaskCompletionSourceForRatingFlow { get; set; }

        /// <summary>
        /// Raised when an action needs a signed-in user.
        /// </summary>
        public EventHandler<MessageWarningEventArgs> NeedToBeLoggedInWarning { get; set; }

        /// <summary>
        /// Raised with a message to show with an OK button.
        /// </summary>
        public EventHandler<MessageEventArgs> GenericOKMessageToUser { get; set; }

        /// <summary>
        /// Raised when there is no connection.
        /// </summary>
        public EventHandler<MessageEventArgs> ConnectivityIssueMessageToUser { get; set; }

        /// <summary>
        /// Gets the command that shares the restaurant.
        /// </summary>
        public Command ShareCommand
        {
            get { return _shareCommand ?? (_shareCommand = new Command(async () => await ExecuteShareCommand())); }
        }

        /// <summary>
        /// Routes the restaurant's actions here and fetches it again when asked to.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            if (Restaurant == null)
            {
                return;
            }

            GoogleAnalytics.Current.Tracker.SendView("RestaurantDetailPage");
            WireListing(Restaurant);

            if (RequireRefesh || Restaurant.RequireRefresh)
            {
                if (!QuaraToApp.IsConnected)
                {
                    ConnectivityIssueMessageToUser?.Invoke(this, new MessageEventArgs(""));
                    return;
                }

                var fresh = await Resolver.Resolve<Services.IRestaurantService>().GetRestaurantByIdEnhancedAsync(Restaurant.Id, CancellationToken.None);
                if (fresh == null)
                {
                    ConnectivityIssueMessageToUser?.Invoke(this, new MessageEventArgs(""));
                    return;
                }

                fresh.ParentListingViewModel = Restaurant.ParentListingViewModel;
                fresh.Navigation = Restaurant.Navigation ?? Navigation;
                RequireRefesh = false;
                Restaurant = fresh;
            }
        }

        /// <summary>
        /// Gives the restaurant's listing this page's navigation and passes its messages on.
        /// </summary>
        void WireListing(RestaurantViewModel restaurant)
        {
            if (restaurant.ParentListingViewModel == null)
            {
                restaurant.ParentListingViewModel = new RestaurantListingViewModel2();
            }

            var listing = restaurant.ParentListingViewModel;
            if (listing.Navigation == null)
            {
                listing.Navigation = Navigation;
            }

            if (listing != _wiredListing)
            {
                _wiredListing = listing;
                listing.NeedToBeLoggedInWarning += (o, e) => NeedToBeLoggedInWarning?.Invoke(this, e);
                listing.GenericOKMessageToUser += (o, e) => GenericOKMessageToUser?.Invoke(this, e);
                listing.ConnectivityIssueMessageToUser += (o, e) => ConnectivityIssueMessageToUser?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Hands the restaurant to the platform's share sheet and, once shared by a signed-in
        /// user, reports the share for recognition points.
        /// </summary>
        async Task ExecuteShareCommand()
        {
            try
            {
                var restaurant = Restaurant;
                var url = string.Format(ConstValues.SERVER_BASE_URL_RESTAURANTDETAIL, QuaraToApp.UrlSubDomain) + "/" + restaurant.Id;
                var tcs = new TaskCompletionSource<bool>();

                GoogleAnalytics.Current.Tracker.SendEvent("Detail Page", "Share Click", restaurant.Description);
                await Resolver.Resolve<IShare>().ShareAsync(url, restaurant.RestaurantImage, restaurant.Description, restaurant.AddressLine1, string.Format("{0}, {1} {2}", restaurant.AddressCity, restaurant.AddressState, restaurant.AddressPostalCode), string.Format("{0:F1} ({1} Ratings)", restaurant.OverallRating, restaurant.ReviewCount), tcs);

                if (await tcs.Task && !string.IsNullOrEmpty(QuaraToApp.QuaraToAppSettings.BearerAccessToken))
                {
                    await Resolver.Resolve<IRecognitionService>().PostShareAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken, url, CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
        }
    }
}
