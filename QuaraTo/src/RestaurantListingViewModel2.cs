using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using Plugin.GoogleAnalytics;
using QuaraTo.Dtos;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Position = Plugin.Geolocator.Abstractions.Position;

namespace QuaraTo
{
    /// <summary>
    /// The results of one restaurant search. It loads the restaurants page by page, and runs the
    /// actions that the listing and detail buttons hand up from their RestaurantViewModel.
    /// </summary>
    public class RestaurantListingViewModel2 : ViewModel
    {
        private static readonly Random random = new Random();

        private Services.IRestaurantService _restaurantService;
        private string _sortType;
        private bool _firstPageRequested;
        private Command _sortCommand;

        /// <summary>
        /// Creates an empty listing.
        /// </summary>
        public RestaurantListingViewModel2()
        {
            Restaurants = new ObservableCollection<RestaurantViewModel>();
        }

        /// <summary>
        /// Gets the restaurant service, resolved on first use.
        /// </summary>
        public Services.IRestaurantService RestaurantService
        {
            get { return _restaurantService ?? (_restaurantService = Resolver.Resolve<Services.IRestaurantService>()); }
        }

        /// <summary>
        /// Gets or sets the page's list view.
        /// </summary>
        public ListView RestaurantListView { get; set; }

        /// <summary>
        /// Raised when a query fails.
        /// </summary>
        public EventHandler<MessageErrorEventArgs> RegisterSearchError { get; set; }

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
        /// Gets the restaurants loaded so far, in the server's order.
        /// </summary>
        public ObservableCollection<RestaurantViewModel> Restaurants { get; private set; }

        /// <summary>
        /// Gets or sets whether the sort changed since the list was last scrolled to its top.
        /// </summary>
        public bool SortTypeChanged { get; set; }

        /// <summary>
        /// Gets or sets the sort sent to the server. A new value clears the list and loads its
        /// first page again.
        /// </summary>
        public string SortType
        {
            get { return _sortType; }
            set
            {
                if (SetProperty(ref _sortType, value))
                {
                    SortTypeChanged = true;
                    Restaurants.Clear();
                    LoadRestaurants(0, ConstValues.RESTAURANTLISTING_TAKE_AMOUNT, value);
                }
            }
        }

        /// <summary>
        /// Gets the command that sets SortType to its parameter.
        /// </summary>
        public Command SortCommand
        {
            get { return _sortCommand ?? (_sortCommand = new Command<string>((sort) => SortType = sort)); }
        }

        /// <summary>
        /// Gets or sets the typed place ("Springfield, IL" or a ZIP code); empty when searching
        /// around the current position.
        /// </summary>
        public string SearchZiporCity { get; set; }

        /// <summary>
        /// Gets or sets the position searched around.
        /// </summary>
        public Position PositionLocation { get; set; }

        /// <summary>
        /// Gets or sets the search term.
        /// </summary>
        public string SearchTerm { get; set; }

        /// <summary>
        /// Gets or sets the radius, such as "20 miles".
        /// </summary>
        public string SearchRadius { get; set; }

        /// <summary>
        /// Gets or sets the names of the allergens searched for.
        /// </summary>
        public List<string> UserSelectedAllergens { get; set; }

        /// <summary>
        /// Loads the first page when the page first appears.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            if (!_firstPageRequested)
            {
                _firstPageRequested = true;
                GoogleAnalytics.Current.Tracker.SendView("RestaurantListingPage");
                await LoadRestaurants(0, ConstValues.RESTAURANTLISTING_TAKE_AMOUNT, SortType);
            }
        }

        /// <summary>
        /// Asks the server for one page of restaurants and appends them to Restaurants, each set up
        /// and styled for the list.
        /// </summary>
        public async Task LoadRestaurants(int skip, int take, string sort)
        {
            if (!QuaraToApp.IsConnected)
            {
                ConnectivityIssueMessageToUser?.Invoke(this, new MessageEventArgs(""));
                return;
            }

            IsBusy = true;
            try
            {
                string inLat = null;
                string inLong = null;
                if (PositionLocation != null && (PositionLocation.Latitude != 0 || PositionLocation.Longitude != 0))
                {
                    inLat = PositionLocation.Latitude.ToString(CultureInfo.InvariantCulture);
                    inLong = PositionLocation.Longitude.ToString(CultureInfo.InvariantCulture);
                }

                var allergyNames = UserSelectedAllergens != null ? string.Join(",", UserSelectedAllergens.Select(Uri.EscapeDataString)) : string.Empty;

                var result = await RestaurantService.GetRestaurantsEnhancedAsync(SearchRadius, Escape(SearchZiporCity), Escape(SearchTerm), allergyNames, null, null, string.Empty, inLat, inLong, skip, take, sort, CancellationToken.None);

                // A reply without data, or whose first message is an error, is a failed query.
                var data = result?["data"] as JArray;
                var firstMessage = (result?["messages"] as JArray)?.FirstOrDefault();
                if (data == null || (firstMessage != null && ((string)firstMessage["severity"] ?? "").ToLower().StartsWith("error")))
                {
                    var description = (string)(firstMessage?["message"] as JObject)?["error_description"];
                    RegisterSearchError?.Invoke(this, new MessageErrorEventArgs(AEMessageError.ServerSearchError, 1, description ?? "There was an issue with your search. Please try again."));
                    return;
                }

                var page = new List<RestaurantViewModel>();
                foreach (var item in data)
                {
                    var record = item.ToObject<RestaurantInfo>();
                    var restaurant = DtoToModelConverter.ConvertToRestaurant(record);

                    restaurant.AllergenForRestaurant = CommonRestaurantBindings.ConvertToAllergyFriendlyForViewModel(record.allergyFriendlyFor);
                    restaurant.Reviews = CommonRestaurantBindings.ConvertToReviewsViewModel(record.reviews, record._id);
                    restaurant.OpenTable = CommonRestaurantBindings.ConvertToOpenTableViewModel(record.openTable);
                    restaurant.Links = CommonRestaurantBindings.ConvertToRestaurantLinksViewModel(record.links, record.isPreferredPartner);
                    restaurant.AdvancedLinks = CommonRestaurantBindings.ConvertToAdvancedLinksViewModel(record.links, record.isPreferredPartner);
                    restaurant.SocialLinks = CommonRestaurantBindings.ConvertToSocialLinksViewModel(record.socialLinks);
                    restaurant.BadgeLinks = record.badges;
                    restaurant.Badges = CommonRestaurantBindings.ConvertToBadgesViewModel(QuaraToApp.QuaraToBadgesAll);

                    restaurant.Setup();
                    page.Add(restaurant);
                }

                // One preferred partner of the page, picked at random, gets the promoted styling.
                var partners = page.Where(r => r.IsPreferredPartner).ToList();
                var promoted = partners.Count > 0 ? partners[random.Next(partners.Count)] : null;

                foreach (var restaurant in page)
                {
                    if (restaurant == promoted)
                    {
                        restaurant.IsPreferredRandomSelected = true;
                        restaurant.ProcessRandomlyPromotedPreferredPartner();
                    }
                    else if (restaurant.ReviewCount > 0)
                    {
                        restaurant.ProcessNormalReviewedListing();
                    }
                    else
                    {
                        restaurant.ProcessNormalUnreviewedListing();
                    }

                    restaurant.FavoriteImage = CommonRestaurantBindings.FavoriteIconToDisplay(restaurant);
                    restaurant.ParentListingViewModel = this;
                    restaurant.Navigation = Navigation;
                    Restaurants.Add(restaurant);
                }
            }
            catch (Exception ex)
            {
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
                RegisterSearchError?.Invoke(this, new MessageErrorEventArgs(AEMessageError.ServerSearchError, 1, "There was an issue with your search. Please try again."));
            }
            finally
            {
                IsBusy = false;
            }
        }

        static string Escape(string value)
        {
            return string.IsNullOrEmpty(value) ? value : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Opens the restaurant's OpenTable reservation address.
        /// </summary>
        public void ExecuteOpenTableCommand(RestaurantViewModel model)
        {
            if (model.OpenTable != null && !string.IsNullOrEmpty(model.OpenTable.ReservationUrl))
            {
                OpenAddress("OpenTable Click", model, model.OpenTable.ReservationUrl);
            }
        }

        /// <summary>
        /// Opens the restaurant's menu page for its FoodMenuId.
        /// </summary>
        public void ExecuteViewMenuCommand(RestaurantViewModel model)
        {
            OpenAddress("View Menu Click", model, string.Format(ConstValues.SERVER_BASE_URL_RESTAURANTDETAIL, QuaraToApp.UrlSubDomain) + "/menu/" + Uri.EscapeDataString(model.FoodMenuId));
        }

        /// <summary>
        /// Opens RateRestaurantPage for the restaurant, or warns that a sign-in is needed.
        /// </summary>
        public async Task ExecuteRateNowCommand(RestaurantViewModel model)
        {
            if (!IsLoggedIn())
            {
                NeedToBeLoggedInWarning?.Invoke(this, new MessageWarningEventArgs(AEMessageWarning.CredentialsRequiredWarning, 0, "You need to be logged in to rate a restaurant."));
                return;
            }

            GoogleAnalytics.Current.Tracker.SendEvent("Rate Now", "click", model.Description);

            var navigation = Navigation ?? model.Navigation ?? QuaraToApp.LostOurNav;
            await navigation.PushAsync<RateRestaurantViewModel>((vm, page) =>
            {
                vm.RestaurantVM = model;
                vm.Restaurant = new RestaurantInfoDetails
                {
                    _id = model.Id,
                    description = model.Description ?? "",
                    logoUrl = model.LogoUrl ?? "",
                    phone = model.Phone ?? "",
                    address = new AddressDto
                    {
                        line1 = model.AddressLine1 ?? "",
                        city = model.AddressCity ?? "",
                        state = model.AddressState ?? "",
                        zip = model.AddressPostalCode ?? ""
                    }
                };
            });
        }

        /// <summary>
        /// Opens the restaurant's phone number with the tel: scheme.
        /// </summary>
        public void ExecuteGetCallNowCommand(RestaurantViewModel model)
        {
            if (!string.IsNullOrEmpty(model.Phone))
            {
                OpenAddress("Call Now Click", model, "tel:" + model.Phone);
            }
        }

        /// <summary>
        /// Adds or removes the restaurant from the user's favourites, or warns that a sign-in is
        /// needed; the favourite icon follows.
        /// </summary>
        public async Task ExecuteGetFavoriteCommand(RestaurantViewModel model)
        {
            try
            {
                if (!IsLoggedIn())
                {
                    NeedToBeLoggedInWarning?.Invoke(this, new MessageWarningEventArgs(AEMessageWarning.CredentialsRequiredWarning, 0, "You need to be logged in to save a favorite restaurant."));
                    return;
                }

                var result = await CommonRestaurantCommands.ExecuteGetFavoriteCommand(model);
                if (result == AEMessageWarning.CredentialsRequiredWarning)
                {
                    NeedToBeLoggedInWarning?.Invoke(this, new MessageWarningEventArgs(AEMessageWarning.CredentialsRequiredWarning, 0, "You need to be logged in to save a favorite restaurant."));
                    return;
                }

                model.FavoriteImage = CommonRestaurantBindings.FavoriteIconToDisplay(model);
            }
            catch (Exception ex)
            {
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
                ConnectivityIssueMessageToUser?.Invoke(this, new MessageEventArgs(""));
            }
        }

        /// <summary>
        /// Opens the restaurant's interactive allergen menu.
        /// </summary>
        public void ExecuteInteractiveMenuCommand(RestaurantViewModel model)
        {
            if (!string.IsNullOrEmpty(model.InteractiveAllergenMenu))
            {
                OpenAddress("Interactive Allergen Menu Click", model, model.InteractiveAllergenMenu);
            }
        }

        /// <summary>
        /// Shows the restaurant's allergy commitment.
        /// </summary>
        public void ExecutePopupMessageCommand(RestaurantViewModel model)
        {
            if (!string.IsNullOrEmpty(model?.AllergyCommitmentMessage))
            {
                GenericOKMessageToUser?.Invoke(this, new MessageEventArgs(model.AllergyCommitmentMessage));
            }
        }

        /// <summary>
        /// Opens a restaurant's helpful link.
        /// </summary>
        public void ExecuteUrlLinksCommand(HelpfulLinkRestaurantModel model)
        {
            OpenAddress(model.HelpfulLink.Title + " Click", model.Restaurant, model.HelpfulLink.Url, model.ReferencePage);
        }

        /// <summary>
        /// Opens BadgePopup for the badge, with its description from the app's badge list.
        /// </summary>
        public async Task ExecuteAwardsPopupCommand(BadgeRestaurantModel award)
        {
            try
            {
                if (QuaraToApp.QuaraToBadgesAll == null)
                {
                    var badges = await Resolver.Resolve<IBadgeService>().GetAllBadgesAsync();
                    if (badges != null)
                    {
                        QuaraToApp.QuaraToBadgesAll = JOjbectToDtoConverter.ConvertToBadgesData(badges);
                    }
                }

                var details = QuaraToApp.QuaraToBadgesAll?.data?.FirstOrDefault(b => b.name == award.Badge.Name);

                var popup = ViewFactory.CreatePage<BadgeDetailsViewModel, BadgePopup>((vm, page) =>
                {
                    vm.Name = award.Badge.Name;
                    vm.Label = details?.label ?? award.Badge.Label ?? award.Badge.Name;
                    vm.Description = details?.descriptions?.app ?? award.Badge.Description;
                    vm.Image = details?.images?.app ?? award.Badge.Image;
                    vm.Restaurant = award.Restaurant;
                }) as BadgePopup;

                await QuaraToApp.LostOurNavigation.PushPopupAsync(popup);
            }
            catch (Exception ex)
            {
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
        }

        static bool IsLoggedIn()
        {
            return QuaraToApp.QuaraToAppSettings != null && !string.IsNullOrEmpty(QuaraToApp.QuaraToAppSettings.BearerAccessToken);
        }

        static void OpenAddress(string action, RestaurantViewModel model, string address, string page = "Search Page")
        {
            try
            {
                GoogleAnalytics.Current.Tracker.SendEvent(page, action, model?.Description);
                Device.OpenUri(new Uri(address));
            }
            catch (Exception ex)
            {
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
        }
    }
}
