using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using QuaraTo.Dtos;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// The profile page: the signed-in user's own profile (allergen tiles that save, edit, rewards
    /// and restaurants), or, with UserProfileByName set, another user's profile read-only.
    /// </summary>
    [ViewType(typeof(ProfilePage))]
    public class ProfileViewModel : UserProfileViewModelSuper, IAllergenViewModel
    {
        Command _allergenSelectedVMCommand;
        Command _selectOtherAllergensCommand;
        Command _selectedRestaurantCommand;
        Command _editProfileCommand;
        bool _isEditable;
        string _fullName;

        /// <summary>
        /// Gets or sets the user whose profile is shown; empty for the signed-in user's own.
        /// </summary>
        public string UserProfileByName { get; set; }

        /// <summary>
        /// Gets or sets the tiles of the allergen layout.
        /// </summary>
        public List<AllergenDetailViewModel> AEAllergens2 { get; set; }

        /// <summary>
        /// Gets or sets the layout the allergen tiles are built into (set by the page).
        /// </summary>
        public StackLayout QuaraToAllergensLayout { get; set; }

        /// <summary>
        /// Raised with a message for an OK alert.
        /// </summary>
        public EventHandler<MessageEventArgs> GenericOKMessageToUser { get; set; }

        /// <summary>
        /// Raised when there is no connection.
        /// </summary>
        public EventHandler<MessageEventArgs> ConnectivityIssueMessageToUser { get; set; }

        /// <summary>
        /// Gets the address of the ad the page shows.
        /// </summary>
        public string AdSource => string.Format(Device.RuntimePlatform == Device.iOS ? ConstValues.HTML_AD_LINK_IOS : ConstValues.HTML_AD_LINK_ANDROID, QuaraToApp.UrlSubDomain);

        /// <summary>
        /// Gets or sets the first and last name shown together.
        /// </summary>
        public string FullName
        {
            get { return _fullName; }
            set { SetProperty(ref _fullName, value); }
        }

        /// <summary>
        /// Gets or sets whether this is the signed-in user's own profile, so it can be edited.
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set { SetProperty(ref _isEditable, value); }
        }

        bool IsOwnProfile => string.IsNullOrEmpty(UserProfileByName);

        static string Token => QuaraToApp.QuaraToAppSettings?.BearerAccessToken;

        /// <summary>
        /// Toggles a tile and saves the profile's allergies (own profile only).
        /// </summary>
        public Command AllergenSelectedVMCommand
        {
            get
            {
                return _allergenSelectedVMCommand ?? (_allergenSelectedVMCommand = new Command<AllergenDetailViewModel>(
                    async (allergen) => await ExecuteAllergenSelectedVMCommand(allergen), (allergen) => true));
            }
        }

        /// <summary>
        /// Toggles the tile and posts the allergies through CommonProfileCommands.
        /// </summary>
        public async Task ExecuteAllergenSelectedVMCommand(AllergenDetailViewModel allergenVM)
        {
            if (!IsOwnProfile || string.IsNullOrEmpty(Token))
            {
                return;
            }
            await CommonProfileCommands.ExecuteAllergenSelectedCommand(allergenVM, true, true, true, true);
        }

        /// <summary>
        /// Opens OtherAllergensForProfilePage and rebuilds the tiles when it is done.
        /// </summary>
        public Command SelectOtherAllergensCommand
        {
            get
            {
                return _selectOtherAllergensCommand ?? (_selectOtherAllergensCommand = new Command(async () =>
                {
                    if (!IsOwnProfile || string.IsNullOrEmpty(Token))
                    {
                        return;
                    }
                    var tcs = new TaskCompletionSource<bool>();
                    await QuaraToApp.LostOurNav.PushModalAsync<OtherAllergensForProfileViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; }, true);
                    await tcs.Task;
                    await QuaraToApp.LostOurNav.PopModalAsync(true);
                    await BuildAllergenLayoutAsync(QuaraToApp.MyProfileAllergens, true);
                }));
            }
        }

        /// <summary>
        /// Opens the tapped restaurant's detail page.
        /// </summary>
        public Command SelectedRestaurantCommand
        {
            get
            {
                return _selectedRestaurantCommand ?? (_selectedRestaurantCommand = new Command<RestaurantViewModel>(async (restaurant) =>
                {
                    QuaraToApp.WhereComingFrom = WhereComingFrom.ProfilePage_RestaurantDetailPage;
                    await Navigation.PushAsync<RestaurantDetailViewModel>((vm, page) =>
                    {
                        vm.Restaurant = restaurant;
                        vm.Restaurant.ParentListingViewModel = new RestaurantListingViewModel2();
                        // Profile lists hold the plain record, so the detail page fetches the full one.
                        vm.RequireRefesh = true;
                    }, true);
                }));
            }
        }

        /// <summary>
        /// Opens the registration page in edit mode; closing it shows the profile page again, whose
        /// appearing loads the saved profile.
        /// </summary>
        public Command EditProfileCommand
        {
            get
            {
                return _editProfileCommand ?? (_editProfileCommand = new Command(async () =>
                {
                    if (!IsOwnProfile || string.IsNullOrEmpty(Token))
                    {
                        return;
                    }
                    QuaraToApp.WhereComingFrom = WhereComingFrom.EditUserProfile;
                    var next = await new PageFlows().DisplayEditProfilePageAsync();
                    await QuaraToApp.LostOurNav.PopModalAsync(true);
                    QuaraToApp.WhereComingFrom = WhereComingFrom.ProfilePage;
                    if (next == WhereToGoNext.ProfilePage)
                    {
                        GenericOKMessageToUser?.Invoke(this, new MessageEventArgs("Your profile has been saved."));
                    }
                }));
            }
        }

        /// <summary>
        /// Loads the profile each time the page shows; signed out (and not skipped), the own
        /// profile opens the sign-in flow instead.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (IsOwnProfile)
            {
                QuaraToApp.WhereComingFrom = WhereComingFrom.ProfilePage;
            }

            if (!QuaraToApp.IsConnected)
            {
                ConnectivityIssueMessageToUser?.Invoke(this, new MessageEventArgs(""));
                return;
            }
            GoogleAnalytics.Current.Tracker.SendView("ProfilePage");

            if (IsOwnProfile && string.IsNullOrEmpty(Token))
            {
                ClearProfile();
                // Deferred, so a flow that has just ended (and reset the flag) finishes first.
                Device.BeginInvokeOnMainThread(async () => await OpenSignInFlowAsync());
                return;
            }

            await LoadProfileAsync();
        }

        async Task OpenSignInFlowAsync()
        {
            if (!string.IsNullOrEmpty(Token) || QuaraToApp.QuaraToAppSettings.SkipRegistration || QuaraToApp.LoginLandingPageIsActive)
            {
                return;
            }
            QuaraToApp.LoginLandingPageIsActive = true;
            try
            {
                await PageFlows.DisplayLoginLandingPage();
            }
            finally
            {
                QuaraToApp.LoginLandingPageIsActive = false;
            }
        }

        void ClearProfile()
        {
            IsEditable = false;
            Username = "";
            FullName = "";
            Points = 0;
            HelpfulCount = 0;
            ProfileImage = null;
            RewardsList = null;
            RewardsAggregateList = null;
            FavoriteRestaurantsList = null;
            RestaurantRatingsList = null;
            QuaraToAllergensLayout?.Children.Clear();
        }

        /// <summary>
        /// Fetches the profile (own, or UserProfileByName's) and fills the page from it.
        /// </summary>
        async Task LoadProfileAsync()
        {
            try
            {
                IsBusy = true;
                var json = await Resolver.Resolve<IProfileService>().GetProfileAsync(Token, UserProfileByName, new CancellationToken(false));
                var dto = JOjbectToDtoConverter.ConvertToProfile(json);
                if (dto == null || dto.data == null || dto.data.profile == null)
                {
                    IsBusy = false;
                    GenericOKMessageToUser?.Invoke(this, new MessageEventArgs("Unable to load the profile."));
                    return;
                }

                if (QuaraToApp.QuaraToAllergensAll == null)
                {
                    QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await Resolver.Resolve<IAllergenService>().GetAllergensAsync(""));
                }

                var allergies = dto.data.profile.allergies ?? new List<string>();
                if (IsOwnProfile)
                {
                    QuaraToApp.AEUserProfile = dto;
                    // LoadUserProfileOnStartup may be filling this list at the same time; a second
                    // list would get its names added twice.
                    QuaraToApp.MyProfileAllergens = QuaraToApp.MyProfileAllergens ?? new List<string>(allergies);
                }

                var model = DtoToModelConverter.ConvertToUserProfileViewModel(dto);
                Username = model.Username;
                FirstName = model.FirstName;
                LastName = model.LastName;
                FullName = $"{model.FirstName} {model.LastName}".Trim();
                EmailAddress = model.EmailAddress;
                ZipCode = model.ZipCode;
                Points = model.Points;
                HelpfulCount = model.HelpfulCount;
                AllergensList = model.AllergensList;
                ProfileImage = AvatarAddress(model.Username);
                RewardsList = model.RewardsList;
                RewardsAggregateList = model.RewardsAggregateList ?? model.RewardsList?
                    .GroupBy(r => r.Name)
                    .Select(g => new RewardsAggregateViewModel { Name = g.Key, Count = g.Count(), Points = g.Sum(r => r.Points) })
                    .ToList();
                IsEditable = IsOwnProfile;

                await BuildAllergenLayoutAsync(allergies, IsOwnProfile);

                FavoriteRestaurantsList = await LoadRestaurantsAsync(dto.data.profile.favoriteRestaurants);
                RestaurantRatingsList = await LoadRestaurantsAsync(dto.data.profile.reviews);
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The address of a user's picture on the server; the time in it makes a changed picture load anew.
        /// </summary>
        internal static string AvatarAddress(string username)
        {
            return $"{QuaraToApp.ApiBaseUrl}/api/v1/profile/avatar?username={Uri.EscapeDataString(username ?? "")}&dt={DateTime.Now.Ticks}";
        }

        /// <summary>
        /// Fetches each restaurant by id, in the profile's order, leaving out any not found.
        /// </summary>
        static async Task<List<RestaurantViewModel>> LoadRestaurantsAsync(List<string> ids)
        {
            var restaurants = new List<RestaurantViewModel>();
            if (ids == null)
            {
                return restaurants;
            }
            foreach (var id in ids.Distinct())
            {
                var restaurant = await new RestaurantFavoritesViewModel { RestaurantId = id }.GetRestaurantFromService();
                if (restaurant != null)
                {
                    restaurants.Add(restaurant);
                }
            }
            return restaurants;
        }

        async Task BuildAllergenLayoutAsync(List<string> allergies, bool clickable)
        {
            if (QuaraToAllergensLayout == null)
            {
                return;
            }
            AEAllergens2 = CommonProfileBindings.SetupBindingsForAllergiesToDisplayOnDarkBackground(allergies, clickable);
            var selected = (allergies ?? new List<string>()).Select(a => new AllergenDetailDto { AllergenName = a, IsSelected = true }).ToList();
            await CommonProfileBindings.SetupAllergenLayout(this, QuaraToAllergensLayout, clickable, selected, "forProfileViewModel");
        }
    }
}
