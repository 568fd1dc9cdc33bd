/*
 * Holds one user's profile for binding: account and contact strings, mail opt-in flags, avatar
 * data, point counts, and lists of rewards, allergens, rated and favorite restaurants, favorite
 * users and flagged reviews, all set through SetProperty. Two allergen builders load the app-wide
 * master allergen list when it is first needed. They turn it, filtered and ordered, into fresh
 * AllergenDetailViewModel items, marked selected where the name appears in AllergensList; one
 * builds plain items and one styles them for a dark background. CreateNewAvatar shows a modal
 * camera page, waits on a TaskCompletionSource handed to it, then stores the resized picture as
 * base64 in Avatar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo
{
    public class UserProfileViewModelSuper : ViewModel
    {
        private bool _isLoggedIn;
        private string _userName;
        private string _password;
        private string _firstName;
        private string _lastName;
        private string _zipCode;
        private string _emailAddress;
        private bool _emailReviewsRemiderOptIn;
        private string _emailReviewsRemiderFrequency;
        private bool _foodForThoughtOptIn;
        private bool _periodicRecommendationsOptIn;
        private bool _reminderToRateOptIn;
        private string _avatar;
        private Xamarin.Forms.ImageSource _imageSource;
        private string _profileImage;
        private string _avatarOption;
        private string _avatarContentType;
        private int _points;
        private int _helpfulCount;
        private bool _isNewUser;
        private bool _isExistingUser;

        

        private List<RewardsViewModel> _rewardsList;

        private List<RewardsAggregateViewModel> _rewardsAggregateList;

        private List<AllergenDetailViewModel> _allergensList;
        private List<RestaurantViewModel> _restaurantRatingsList;
        private List<RestaurantViewModel> _favoriteRestaurantsList;
        private List<UserProfileViewModelSuper> _favoriteUsersList;
        private List<FlaggedReviewsListViewModel> _flaggedReviews;

        public string Username
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }
        
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }
        
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }
        
        public string ZipCode
        {
            get { return _zipCode; }
            set { SetProperty(ref _zipCode, value); }
        }
        
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }
        
        public bool EmailReviewsRemiderOptIn
        {
            get { return _emailReviewsRemiderOptIn; }
            set { SetProperty(ref _emailReviewsRemiderOptIn, value); }
        }
        public bool FoodForThoughtOptIn
        {
            get { return _foodForThoughtOptIn; }
            set { SetProperty(ref _foodForThoughtOptIn, value); }
        }
        public bool PeriodicRecommendationsOptIn
        {
            get { return _periodicRecommendationsOptIn; }
            set { SetProperty(ref _periodicRecommendationsOptIn, value); }
        }
        public bool ReminderToRateOptIn
        {
            get { return _reminderToRateOptIn; }
            set { SetProperty(ref _reminderToRateOptIn, value); }
        }

        public string EmailReviewsRemiderFrequency
        {
            get { return _emailReviewsRemiderFrequency; }
            set { SetProperty(ref _emailReviewsRemiderFrequency, value); }
        }


        public string Avatar
        {
            get { return _avatar; }
            set { SetProperty(ref _avatar, value); }
        }

        public string ProfileImage
        {
            get { return _profileImage; }
            set { SetProperty(ref _profileImage, value); }
        }

        public string AvatarOption
        {
            get { return _avatarOption; }
            set { SetProperty(ref _avatarOption, value); }
        }

        public string AvatarContentType
        {
            get { return _avatarContentType; }
            set { SetProperty(ref _avatarContentType, value); }
        }

        
        public int Points
        {
            get { return _points; }
            set { SetProperty(ref _points, value); }
        }
        
        public int HelpfulCount
        {
            get { return _helpfulCount; }
            set { SetProperty(ref _helpfulCount, value); }
        }

        /// <summary>
        /// Only assigning a new list goes through SetProperty; Add or Remove on the list returned
        /// here change it without passing through the setter.
        /// </summary>
        public List<RewardsViewModel> RewardsList
        {
            get { return _rewardsList; }
            set { SetProperty(ref _rewardsList, value); }
        }

        public List<RewardsAggregateViewModel> RewardsAggregateList
        {
            get { return _rewardsAggregateList; }
            set { SetProperty(ref _rewardsAggregateList, value); }
        }
        
        /// <summary>
        /// The user's own allergens; both builders below read it and compare only AllergenName, so
        /// other fields of its items have no effect on what they mark selected.
        /// </summary>
        public List<AllergenDetailViewModel> AllergensList
        {
            get { return _allergensList; }
            set { SetProperty(ref _allergensList, value); }
        }
        
        public List<RestaurantViewModel> RestaurantRatingsList
        {
            get { return _restaurantRatingsList; }
            set { SetProperty(ref _restaurantRatingsList, value); }
        }
        
        public List<RestaurantViewModel> FavoriteRestaurantsList
        {
            get { return _favoriteRestaurantsList; }
            set { SetProperty(ref _favoriteRestaurantsList, value); }
        }
        
        /// <summary>
        /// Items are the same type as this class, so each favorite user carries its own lists,
        /// which can be filled or left null independently.
        /// </summary>
        public List<UserProfileViewModelSuper> FavoriteUsersList
        {
            get { return _favoriteUsersList; }
            set { SetProperty(ref _favoriteUsersList, value); }
        }
        

        public List<FlaggedReviewsListViewModel> FlaggedReviews
        {
            get { return _flaggedReviews; }
            set { SetProperty(ref _flaggedReviews, value); }
        }

        /// <summary>
        /// IsNewUser and IsExistingUser are separate fields; nothing in this class keeps one the
        /// opposite of the other, so both may be true or false at once.
        /// </summary>
        public bool IsNewUser
        {
            get { return _isNewUser; }
            set { SetProperty(ref _isNewUser, value); }
        }

        public bool IsExistingUser
        {
            get { return _isExistingUser; }
            set { SetProperty(ref _isExistingUser, value); }
        }

        /// <summary>
        /// Builds a fresh list of unstyled allergen items, one for each master allergen whose order
        /// is not 999999, in ascending order, with IsSelected true where AllergensList has an item
        /// of the same name.
        /// </summary>
        public async Task<List<AllergenDetailViewModel>> RetrieveAllergiesWithoutBindingsRequired()
        {
            // A new list with new items on every call, so callers may change them without touching
            // the cached master data or AllergensList.
            var tempAllergiesList = new List<AllergenDetailViewModel>();

            // The master allergen list is loaded on first use and kept on QuaraToApp. Both
            // builders share this cache, so whichever runs first fills it and later calls reuse
            // it.
            if (QuaraToApp.QuaraToAllergensAll == null)
                QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await Resolver.Resolve<IAllergenService>().GetAllergensAsync(""));

            // If the converter returned null, the cache stays null and the next call fetches
            // again; if it returned an object with null data, that object stays cached and every
            // call returns an empty list.
            if (QuaraToApp.QuaraToAllergensAll != null && QuaraToApp.QuaraToAllergensAll.data != null)
            {
                // Example: master entries Milk (order 1), Peanuts (order 2) and Soy (order 999999)
                // give Milk then Peanuts; Soy is left out.
                foreach (AllergenDetailDto allergenAll in QuaraToApp.QuaraToAllergensAll.data.FindAll(x => x.order != 999999).OrderBy(ao => ao.order))
                {
                    // With AllergensList null or empty, every master allergen is returned
                    // unselected.
                    if (AllergensList != null && AllergensList.Count > 0)
                    {
                        // Matching uses string equality on names, which is case-sensitive: with
                        // AllergensList holding Peanuts the Peanuts entry is selected, but one
                        // holding peanuts would select nothing.
                        if (AllergensList.Find(a => a.AllergenName == allergenAll.name) != null)
                        {
                            tempAllergiesList.Add(new AllergenDetailViewModel { 
                                IsSelected = true, 
                                AllergenName = allergenAll.name
                            });
                        }
                        else
                        {
                            tempAllergiesList.Add(new AllergenDetailViewModel
                            {
                                IsSelected = false,
                                AllergenName = allergenAll.name
                            });
                        }
                    }
                    else
                    {
                        tempAllergiesList.Add(new AllergenDetailViewModel
                        {
                            IsSelected = false,
                            AllergenName = allergenAll.name
                        });
                    }
                }
            }

            // Empty when the master data could not be loaded or every entry was filtered out.
            return tempAllergiesList;
        }

        /// <summary>
        /// Same selection and order as RetrieveAllergiesWithoutBindingsRequired. In addition, each
        /// item gets an image file name and colors for a dark background, and AllowClickable is
        /// copied from the argument, so passing false sets it false on every returned item.
        /// </summary>
        public async Task<List<AllergenDetailViewModel>> SetupBindingsForAllergiesToDisplayOnDarkBackground(bool allowClickable = true)
        {
            var tempAllergiesList = new List<AllergenDetailViewModel>();

            if (QuaraToApp.QuaraToAllergensAll == null)
                QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await Resolver.Resolve<IAllergenService>().GetAllergensAsync(""));

            if (QuaraToApp.QuaraToAllergensAll != null && QuaraToApp.QuaraToAllergensAll.data != null)
            {
                // Same filter on order 999999 and the same ascending sort as the plain builder, so
                // for the same AllergensList both lists line up item for item.
                foreach (AllergenDetailDto allergenAll in QuaraToApp.QuaraToAllergensAll.data.FindAll(x => x.order != 999999).OrderBy(ao => ao.order))
                {
                    if (AllergensList != null && AllergensList.Count > 0)
                    {
                        if (AllergensList.Find(a => a.AllergenName == allergenAll.name) != null)
                        {
                            // Selected items invert the unselected scheme: a white background with
                            // text and outline in hex 255980, and the blue image variant. The
                            // image name is the lowercased allergen name with spaces removed, so
                            // Tree Nuts becomes treenutsblue.png here and treenutswhite.png when
                            // unselected.
                            tempAllergiesList.Add(new AllergenDetailViewModel { 
                                IsSelected = true, 
                                AllergenName = allergenAll.name, 
                                AllergenImage = allergenAll.name.ToLower().Replace(" ", "") + "blue.png",
                                AllergenBackgroundColor = Color.White,
                                AllergenTextColor = Color.FromHex("255980"),
                                AllergenOutlineColor = Color.FromHex("255980"),
                                AllowClickable = allowClickable
                            });
                        }
                        else
                        { 
                            tempAllergiesList.Add(new AllergenDetailViewModel {
                                AllergenName = allergenAll.name, 
                                AllergenImage = allergenAll.name.ToLower().Replace(" ", "") + "white.png",
                                IsSelected = false,
                                AllergenBackgroundColor = Color.FromHex("255980"),
                                AllergenTextColor = Color.White,
                                AllergenOutlineColor = Color.White,
                                AllowClickable = allowClickable
                            });
                        }
                    }
                    else
                    {
                        // Without any user allergens, each item gets the unselected styling,
                        // identical to the else branch above.
                        tempAllergiesList.Add(new AllergenDetailViewModel {
                            AllergenName = allergenAll.name, 
                            AllergenImage = allergenAll.name.ToLower().Replace(" ", "") + "white.png", 
                            IsSelected = false,
                            AllergenBackgroundColor = Color.FromHex("255980"),
                            AllergenTextColor = Color.White,
                            AllergenOutlineColor = Color.White,
                            AllowClickable = allowClickable
                        });
                    }
                }
            }

            return tempAllergiesList;
        }

        public  List<AllergenDetailViewModel> SetupBindingsForAllergiesToDisplayOnLightBackground(bool allowClickable = true)
        {
            return null;
        }

        /// <summary>
        /// Opens CameraPage; a picture the user uses is resized and set as the avatar to send
        /// (avatarOption "device"). Cancel closes the page and leaves the avatar as it was.
        /// </summary>
        public async void CreateNewAvatar()
        {
            // The result channel handed to the camera page's view model; this method resumes only
            // when something completes it.
            var tcs = new TaskCompletionSource<AvatarFromDevice>();
            // The callback hands the source to the CameraViewModel that PushModalAsync creates for
            // the page.
            await QuaraToApp.LostOurNav.PushModalAsync<CameraViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; }, true);
            var picture = await tcs.Task;
            // The modal is popped here after any result, picture or not, before the result is
            // checked.
            await QuaraToApp.LostOurNav.PopModalAsync(true);
            // A null result, or one without a media file, leaves Avatar, AvatarOption and
            // AvatarContentType unchanged.
            if (picture?.PictureMediaFileToSet == null)
                return;

            byte[] data;
            // The whole file is copied into memory because the resizer takes a byte array; both
            // streams are disposed when the block ends.
            using (var stream = picture.PictureMediaFileToSet.GetStream())
            using (var memory = new System.IO.MemoryStream())
            {
                stream.CopyTo(memory);
                data = memory.ToArray();
            }
            // The file itself is still as taken, so it is straightened here when the camera page
            // straightened its preview.
            var resized = Resolver.Resolve<IImageResize>().ResizeImage(data, picture.PictureMediaFileToSet.Path, picture.AvatarOrientation == AvatarOrientation.Fix, 400, 400);
            // The resized bytes are stored as base64 with a JPEG content type and the option
            // device; Avatar is set last, after the two values that describe it.
            AvatarContentType = "image/jpeg";
            AvatarOption = "device";
            Avatar = Convert.ToBase64String(resized);
        }

        public RestaurantViewModel GetRestaurantById(string id)
        {
            return new RestaurantViewModel();
        }

        public UserProfileViewModelSuper GetUserByName(string name)
        {
            return new UserProfileViewModelSuper();
        }
    }
}
