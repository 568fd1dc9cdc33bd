/*
 * Holds one restaurant listing's data as change-notifying properties, derives its display state
 * and passes button taps to a parent listing view model. The caller fills the data properties and
 * then calls Setup, which writes the visibility flags, the star image names and the five
 * advanced-link slots. It also calls one Process* method, which writes the colours and the button
 * icons. Setup and the Process* methods write separate properties, so their order does not matter,
 * but none of them rerun when the data changes. Most commands forward their parameter to
 * ParentListingViewModel. The advanced-link command instead opens its URL itself after sending an
 * analytics event.
 */
using QuaraTo.Services;
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using Plugin.GoogleAnalytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuaraTo
{
    /// <summary>
    /// View model for one restaurant listing. It holds the raw listing data, the derived display
    /// state (visibility flags, star images, colours, icons) and the commands bound to the
    /// listing's buttons. Call Setup and one of the Process* methods after the data properties are
    /// filled, because none of the derived properties update when the data changes.
    /// </summary>
    public class RestaurantViewModel : ViewModel
    {
        /// <summary>
        /// Does nothing, so every property starts at its type default (null, 0, false,
        /// default(Color)) until the caller assigns it. Setup on a fresh instance therefore hides
        /// most data-driven elements. FirstToReviewVisibility still comes out true, because
        /// OverallRating starts at exactly 0.
        /// </summary>
        public RestaurantViewModel()
        {
        }

        /// <summary>
        /// Receives the delegated commands. GetSelectedRestaurant replaces it on the tapped model
        /// with a new RestaurantListingViewModel2, so the same object sends its commands to a
        /// different parent before and after the detail page opens.
        /// </summary>
        public RestaurantListingViewModel2 ParentListingViewModel { get; set; }

        /// <summary>
        /// These three are plain auto-properties. Unlike the backed properties below, their setters
        /// do not go through SetProperty.
        /// </summary>
        public bool RequireRefresh { get; set; }
        public string SirvedId { get; set; }
        /// <summary>
        /// HasFoodMenu compares this with 50. The default of 0 keeps the food menu hidden until a
        /// caller assigns a score of 51 or more, even when a menu id is present.
        /// </summary>
        public int SirvedScore { get; set; }

        /// <summary>
        /// A food menu is offered only when at least one menu id is present and SirvedScore is
        /// strictly above 50. A score of exactly 50 hides the menu even when an id exists.
        /// </summary>
        public bool HasFoodMenu
        {
            get
            {
                // Both ids are tested with IsNullOrEmpty, so an empty string counts as missing.
                // For example, SinglePlatformLocationId "" with SirvedId "9" and SirvedScore 51
                // gives true, and the same ids with a score of 50 give false.
                return (!string.IsNullOrEmpty(this.SinglePlatformLocationId) || !string.IsNullOrEmpty(this.SirvedId)) && this.SirvedScore > 50;
            }
        }
        /// <summary>
        /// Prefers the SinglePlatform location id. Only when that id is null or empty does it fall
        /// back to SirvedId, prefixed with "s_" so consumers can tell the two id sources apart. For
        /// example, SirvedId "123" gives "s_123".
        /// </summary>
        public string FoodMenuId
        {
            get
            {
                // This test also treats "" as missing. Concatenating null yields empty text, so an
                // empty SinglePlatformLocationId together with a null SirvedId returns just "s_".
                if (string.IsNullOrEmpty(this.SinglePlatformLocationId))
                {
                    return "s_" + this.SirvedId;
                }

                return this.SinglePlatformLocationId;
            }
        }

        /// <summary>
        /// These are backing fields for the data properties. Each setter passes its field by
        /// reference to SetProperty, and each getter returns the field directly.
        /// </summary>
        private string _id;
        private string _addressLine1;
        private string _addressCity;
        private string _addressState;
        private string _addressPostalCode;
        private double _latitude;
        private double _longitude;
        private string _allergyCommitmentMessage;
        private double _chainRating;
        private string _description;
        private string _facebookUrl;
        private string _giftCardUrl;
        private string _glutenFreeMenuUrl;
        private string _instagramUrl;
        private bool _isChain;
        private bool _isPreferredPartner;
        private string _kidsMenuUrl;
        private string _logoUrl;
        private string _nutritionInfoUrl;
        private OpenTableDetailsViewModel _openTable;
        private double _overallRating;
        private string _phone;
        /// <summary>
        /// Kept as a long, separate from the Phone text, so this value cannot hold leading zeros,
        /// spaces or punctuation. Setup does not read it.
        /// </summary>
        private long _phoneToDisplay;
        private string _recipesUrl;
        private int _reviewCount;
        private string _singlePlatformLocationId;
        private string _takeOutMessage;
        private string _promoText;
        private string _promoMessageText;
        private string _twitterUrl;
        private string _website;
        private string _interactiveAllergenMenu;
        /// <summary>
        /// Setup tests these lists only for null and Count. Replacing a list, or adding items to
        /// it, changes no visibility flag until Setup runs again.
        /// </summary>
        private List<AllergenForRestaurantViewModel> _allergenForRestaurant;
        private List<RestaurantReviewViewModel> _reviews;
        private List<RestaurantLinksViewModel> _links;
        private List<SocialLinksViewModel> _socialLinks;
        private List<string> _badgeLinks;
        private List<BadgeViewModel> _badges;

        /// <summary>
        /// Setup copies the first five AdvancedLinks entries into these fixed slots as text, link
        /// and display flag. ExecuteAdvancedMenuCommand reads the slots back by a position string.
        /// </summary>
        private List<RestaurantLinksViewModel> _advancedLinks;
        private string _advanced1Text;
        private string _advanced1Link;
        private bool _advanced1Display;
        private string _advanced2Text;
        private string _advanced2Link;
        private bool _advanced2Display;
        private string _advanced3Text;
        private string _advanced3Link;
        private bool _advanced3Display;
        private string _advanced4Text;
        private string _advanced4Link;
        private bool _advanced4Display;
        private string _advanced5Text;
        private string _advanced5Link;
        private bool _advanced5Display;

        /// <summary>
        /// Distance, DistanceToDisplay and SortScore are never computed in this class; callers
        /// assign them. The image fields that follow are written by Setup or by a Process* method.
        /// </summary>
        private double _distance;
        private string _distanceToDisplay;
        private double _sortScore;
        private string _openTableImage;
        private string _viewMenuImage;
        private string _rateNowImage;
        private string _callNowImage;
        private string _websiteImage;
        private string _shareNowImage;
        private string _iamImage;
        private string _favoriteImage;
        private string _restaurantImage;
        /// <summary>
        /// The colour fields stay at default(Color) until a Process* method assigns them from the
        /// hex constants.
        /// </summary>
        private Color _restaurantBorderColor;
        private Color _restaurantBackgroundColor;
        private Color _ratingsOutlineColor;
        private Color _restaurantTextColor;
        private Color _linkTextColor;
        /// <summary>
        /// Each star field holds one of the three image names that CalculateStar returns.
        /// </summary>
        private string _overallRatingStar1;
        private string _overallRatingStar2;
        private string _overallRatingStar3;
        private string _overallRatingStar4;
        private string _overallRatingStar5;
        private string _chainRatingStar1;
        private string _chainRatingStar2;
        private string _chainRatingStar3;
        private string _chainRatingStar4;
        private string _chainRatingStar5;
        private string _directionsText;

        /// <summary>
        /// Setup assigns the flags it derives from the data. DisplayIsPreferredPartnerText comes
        /// from the Process* methods. ShowHelpImproveText and IsPreferredRandomSelected are not
        /// assigned in this class.
        /// </summary>
        private bool _firstToReviewVisibility;
        private bool _reviewCountVisibility;
        private bool _firstToReviewInDetailVisibility;
        private bool _isChainVisible;
        private bool _AllergenListVisibility;
        private bool _isAllergenListVisible;
        private bool _isOpenTableVisible;
        private bool _isViewMenuVisible;
        private bool _isRateNowVisible;
        private bool _isCallNowVisible;
        private bool _isFavoriteVisible;
        private bool _isWebsiteVisible;
        private bool _isGiftCardVisible;
        private bool _isGlutenFreeMenuVisible;
        private bool _isNutritionInfoUrlVisible;
        private bool _isKidsMenuUrlVisible;
        private bool _isRecipesUrlVisible;
        private bool _isSpecializedMenusVisible;
        private bool _isCommitmentStatementVisible;
        private bool _isInteractiveAllergenMenuVisible;
        private bool _isTakeOutMessageVisible;
        private bool _isPreferredRandomSelected;
        private bool _showHelpImproveText;
        private bool _isSocialMediaVisible;
        private bool _isBadgesVisible;
        private bool _displayIsPreferredPartnerText;

        /// <summary>
        /// Setup derives this from OverallRating, not from ReviewCount. A listing with reviews but
        /// a rating of exactly 0 still shows the first-to-review prompt.
        /// </summary>
        public bool FirstToReviewVisibility
        {
            get
            {
                return _firstToReviewVisibility;
            }
            set
            {
                SetProperty(ref _firstToReviewVisibility, value);
            }
        }

        /// <summary>
        /// Setup sets this from OverallRating &gt; 0. ReviewCount itself never affects whether the
        /// count is shown.
        /// </summary>
        public bool ReviewCountVisibility
        {
            get
            {
                return _reviewCountVisibility;
            }
            set
            {
                SetProperty(ref _reviewCountVisibility, value);
            }
        }

        /// <summary>
        /// This is the detail-page counterpart of FirstToReviewVisibility, but it is driven by the
        /// Reviews list rather than the rating, so the two can differ. For example, rating 0 with
        /// two loaded reviews shows the listing prompt but not the detail prompt.
        /// </summary>
        public bool FirstToReviewInDetailVisibility
        {
            get
            {
                return _firstToReviewInDetailVisibility;
            }
            set
            {
                SetProperty(ref _firstToReviewInDetailVisibility, value);
            }
        }

        /// <summary>
        /// True only when ChainRating is above zero. It governs the chain star row that
        /// ChainRatingStar1 to ChainRatingStar5 fill.
        /// </summary>
        public bool IsChainVisible
        {
            get
            {
                return _isChainVisible;
            }
            set
            {
                SetProperty(ref _isChainVisible, value);
            }
        }

        /// <summary>
        /// Setup sets this when AllergenForRestaurant holds at least one entry. A null list and an
        /// empty list both hide the allergen list.
        /// </summary>
        public bool IsAllergenListVisible
        {
            get
            {
                return _isAllergenListVisible;
            }
            set
            {
                SetProperty(ref _isAllergenListVisible, value);
            }
        }

        /// <summary>
        /// Setup checks OpenTable for null before reading ReservationUrl. An OpenTable record with
        /// an empty or null URL still hides the reservation button.
        /// </summary>
        public bool IsOpenTableVisible
        {
            get
            {
                return _isOpenTableVisible;
            }
            set
            {
                SetProperty(ref _isOpenTableVisible, value);
            }
        }

        public bool IsRateNowVisible
        {
            get
            {
                return _isRateNowVisible;
            }
            set
            {
                SetProperty(ref _isRateNowVisible, value);
            }
        }

        /// <summary>
        /// Follows the Phone text, not PhoneToDisplay. A listing that has only PhoneToDisplay set
        /// keeps the call button hidden.
        /// </summary>
        public bool IsCallNowVisible
        {
            get
            {
                return _isCallNowVisible;
            }
            set
            {
                SetProperty(ref _isCallNowVisible, value);
            }
        }

        public bool IsFavoriteVisible
        {
            get
            {
                return _isFavoriteVisible;
            }
            set
            {
                SetProperty(ref _isFavoriteVisible, value);
            }
        }

        /// <summary>
        /// Follows Website through IsNullOrEmpty. The text is not checked for being a well-formed
        /// URL.
        /// </summary>
        public bool IsWebsiteVisible
        {
            get
            {
                return _isWebsiteVisible;
            }
            set
            {
                SetProperty(ref _isWebsiteVisible, value);
            }
        }

        /// <summary>
        /// Setup checks GiftCardUrl for null and then for Length &gt; 0, which treats an empty
        /// string like null. Whitespace-only text still counts as present.
        /// </summary>
        public bool IsGiftCardVisible
        {
            get
            {
                return _isGiftCardVisible;
            }
            set
            {
                SetProperty(ref _isGiftCardVisible, value);
            }
        }

        /// <summary>
        /// True when GlutenFreeMenuUrl holds at least one character.
        /// </summary>
        public bool IsGlutenFreeMenuVisible
        {
            get
            {
                return _isGlutenFreeMenuVisible;
            }
            set
            {
                SetProperty(ref _isGlutenFreeMenuVisible, value);
            }
        }

        /// <summary>
        /// True when NutritionInfoUrl holds at least one character. Whitespace-only text counts as
        /// present.
        /// </summary>
        public bool IsNutritionInfoUrlVisible
        {
            get
            {
                return _isNutritionInfoUrlVisible;
            }
            set
            {
                SetProperty(ref _isNutritionInfoUrlVisible, value);
            }
        }

        /// <summary>
        /// True when KidsMenuUrl is non-null and non-empty.
        /// </summary>
        public bool IsKidsMenuUrlVisible
        {
            get
            {
                return _isKidsMenuUrlVisible;
            }
            set
            {
                SetProperty(ref _isKidsMenuUrlVisible, value);
            }
        }

        /// <summary>
        /// True when RecipesUrl is non-null and non-empty.
        /// </summary>
        public bool IsRecipesUrlVisible
        {
            get
            {
                return _isRecipesUrlVisible;
            }
            set
            {
                SetProperty(ref _isRecipesUrlVisible, value);
            }
        }

        /// <summary>
        /// Tied only to the Links list. It does not consider the separate URL properties such as
        /// KidsMenuUrl or RecipesUrl, so those can show while this stays hidden.
        /// </summary>
        public bool IsSpecializedMenusVisible
        {
            get
            {
                return _isSpecializedMenusVisible;
            }
            set
            {
                SetProperty(ref _isSpecializedMenusVisible, value);
            }
        }

        /// <summary>
        /// True when AllergyCommitmentMessage has any text. A null message and an empty message
        /// both hide the statement.
        /// </summary>
        public bool IsCommitmentStatementVisible
        {
            get
            {
                return _isCommitmentStatementVisible;
            }
            set
            {
                SetProperty(ref _isCommitmentStatementVisible, value);
            }
        }

        /// <summary>
        /// True when InteractiveAllergenMenu has text. The interactive menu command does not read
        /// this flag; the parent receives the whole view model.
        /// </summary>
        public bool IsInteractiveAllergenMenuVisible
        {
            get
            {
                return _isInteractiveAllergenMenuVisible;
            }
            set
            {
                SetProperty(ref _isInteractiveAllergenMenuVisible, value);
            }
        }

        /// <summary>
        /// Because Setup reads PromoText here, a restaurant with a TakeOutMessage but no PromoText
        /// keeps this hidden. PromoText alone is enough to show it.
        /// </summary>
        public bool IsTakeOutMessageVisible
        {
            get
            {
                return _isTakeOutMessageVisible;
            }
            set
            {
                SetProperty(ref _isTakeOutMessageVisible, value);
            }
        }

        /// <summary>
        /// True when SocialLinks holds at least one entry. FacebookUrl, InstagramUrl and TwitterUrl
        /// play no part in it.
        /// </summary>
        public bool IsSocialMediaVisible
        {
            get
            {
                return _isSocialMediaVisible;
            }
            set
            {
                SetProperty(ref _isSocialMediaVisible, value);
            }
        }

        /// <summary>
        /// Driven by BadgeLinks, not by Badges. A filled Badges list with a null or empty
        /// BadgeLinks list stays hidden.
        /// </summary>
        public bool IsBadgesVisible
        {
            get
            {
                return _isBadgesVisible;
            }
            set
            {
                SetProperty(ref _isBadgesVisible, value);
            }
        }

        /// <summary>
        /// Not assigned anywhere in this class, so it keeps whatever a caller sets, which is false
        /// by default.
        /// </summary>
        public bool ShowHelpImproveText
        {
            get
            {
                return _showHelpImproveText;
            }
            set
            {
                SetProperty(ref _showHelpImproveText, value);
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        /// <summary>
        /// The address parts feed GetAddressForGA, where any null part becomes empty text.
        /// </summary>
        public string AddressLine1
        {
            get
            {
                return _addressLine1;
            }
            set
            {
                SetProperty(ref _addressLine1, value);
            }
        }
        public string AddressCity
        {
            get
            {
                return _addressCity;
            }
            set
            {
                SetProperty(ref _addressCity, value);
            }
        }
        public string AddressState
        {
            get
            {
                return _addressState;
            }
            set
            {
                SetProperty(ref _addressState, value);
            }
        }
        public string AddressPostalCode
        {
            get
            {
                return _addressPostalCode;
            }
            set
            {
                SetProperty(ref _addressPostalCode, value);
            }
        }
        /// <summary>
        /// Coordinates are stored exactly as given. Nothing here checks the latitude range of -90
        /// to 90 or the longitude range of -180 to 180.
        /// </summary>
        public double AddressLatitude
        {
            get
            {
                return _latitude;
            }
            set
            {
                SetProperty(ref _latitude, value);
            }
        }
        public double AddressLongitude
        {
            get
            {
                return _longitude;
            }
            set
            {
                SetProperty(ref _longitude, value);
            }
        }
        public string AllergyCommitmentMessage
        {
            get
            {
                return _allergyCommitmentMessage;
            }
            set
            {
                SetProperty(ref _allergyCommitmentMessage, value);
            }
        }
        public string InteractiveAllergenMenu
        {
            get
            {
                return _interactiveAllergenMenu;
            }
            set
            {
                SetProperty(ref _interactiveAllergenMenu, value);
            }
        }
        /// <summary>
        /// Setup reads this for IsChainVisible and for the chain stars. A value of 4.75 or more
        /// fills all five chain stars.
        /// </summary>
        public double ChainRating
        {
            get
            {
                return _chainRating;
            }
            set
            {
                SetProperty(ref _chainRating, value);
            }
        }
        /// <summary>
        /// Becomes the first part of the analytics label in GetAddressForGA. A null description is
        /// written there as empty text, because string.Format formats a null argument as empty.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                SetProperty(ref _description, value);
            }
        }
        public string FacebookUrl
        {
            get
            {
                return _facebookUrl;
            }
            set
            {
                SetProperty(ref _facebookUrl, value);
            }
        }
        public string GiftCardUrl
        {
            get
            {
                return _giftCardUrl;
            }
            set
            {
                SetProperty(ref _giftCardUrl, value);
            }
        }
        public string GlutenFreeMenuUrl
        {
            get
            {
                return _glutenFreeMenuUrl;
            }
            set
            {
                SetProperty(ref _glutenFreeMenuUrl, value);
            }
        }
        public string InstagramUrl
        {
            get
            {
                return _instagramUrl;
            }
            set
            {
                SetProperty(ref _instagramUrl, value);
            }
        }
        /// <summary>
        /// Stored only. Setup decides IsChainVisible from ChainRating, so IsChain true with
        /// ChainRating 0 shows no chain row.
        /// </summary>
        public bool IsChain
        {
            get
            {
                return _isChain;
            }
            set
            {
                SetProperty(ref _isChain, value);
            }
        }
        /// <summary>
        /// Setup uses this only to choose the "iampreferred" badge image. Colours and the partner
        /// label come from whichever Process* method the caller runs.
        /// </summary>
        public bool IsPreferredPartner
        {
            get
            {
                return _isPreferredPartner;
            }
            set
            {
                SetProperty(ref _isPreferredPartner, value);
            }
        }
        public string KidsMenuUrl
        {
            get
            {
                return _kidsMenuUrl;
            }
            set
            {
                SetProperty(ref _kidsMenuUrl, value);
            }
        }
        public string LogoUrl
        {
            get
            {
                return _logoUrl;
            }
            set
            {
                SetProperty(ref _logoUrl, value);
            }
        }
        public string NutritionInfoUrl
        {
            get
            {
                return _nutritionInfoUrl;
            }
            set
            {
                SetProperty(ref _nutritionInfoUrl, value);
            }
        }
        /// <summary>
        /// May be null, and Setup tests for that before it reads ReservationUrl.
        /// </summary>
        public OpenTableDetailsViewModel OpenTable
        {
            get
            {
                return _openTable;
            }
            set
            {
                SetProperty(ref _openTable, value);
            }
        }
        /// <summary>
        /// Drives both review flags and the five overall stars. Setup compares it with 0 exactly,
        /// so 0.1 already counts as rated: the review count is shown, and CalculateStar returns an
        /// empty first star because 0.1 is at or below 0.25.
        /// </summary>
        public double OverallRating
        {
            get
            {
                return _overallRating;
            }
            set
            {
                SetProperty(ref _overallRating, value);
            }
        }
        /// <summary>
        /// Drives IsCallNowVisible. An empty string hides the call button just as null does.
        /// </summary>
        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                SetProperty(ref _phone, value);
            }
        }
        /// <summary>
        /// Neither Setup nor the commands read this number.
        /// </summary>
        public long PhoneToDisplay
        {
            get
            {
                return _phoneToDisplay;
            }
            set
            {
                SetProperty(ref _phoneToDisplay, value);
            }
        }
        public string RecipesUrl
        {
            get
            {
                return _recipesUrl;
            }
            set
            {
                SetProperty(ref _recipesUrl, value);
            }
        }
        /// <summary>
        /// Stored for display. No flag in this class reads it.
        /// </summary>
        public int ReviewCount
        {
            get
            {
                return _reviewCount;
            }
            set
            {
                SetProperty(ref _reviewCount, value);
            }
        }
        /// <summary>
        /// Preferred over SirvedId. HasFoodMenu and FoodMenuId compute from it on every read, so
        /// they reflect the current value without a Setup call.
        /// </summary>
        public string SinglePlatformLocationId
        {
            get
            {
                return _singlePlatformLocationId;
            }
            set
            {
                SetProperty(ref _singlePlatformLocationId, value);
            }
        }
        /// <summary>
        /// Setup does not read TakeOutMessage when it decides the take-out visibility.
        /// </summary>
        public string TakeOutMessage
        {
            get
            {
                return _takeOutMessage;
            }
            set
            {
                SetProperty(ref _takeOutMessage, value);
            }
        }
        public string PromoText
        {
            get
            {
                return _promoText;
            }
            set
            {
                SetProperty(ref _promoText, value);
            }
        }
        public string PromoMessageText
        {
            get
            {
                return _promoMessageText;
            }
            set
            {
                SetProperty(ref _promoMessageText, value);
            }
        }
        public string TwitterUrl
        {
            get
            {
                return _twitterUrl;
            }
            set
            {
                SetProperty(ref _twitterUrl, value);
            }
        }
        /// <summary>
        /// Drives IsWebsiteVisible. The value is stored as given, with no trimming.
        /// </summary>
        public string Website
        {
            get
            {
                return _website;
            }
            set
            {
                SetProperty(ref _website, value);
            }
        }

        /// <summary>
        /// Setup needs a non-null list with at least one entry to show the allergen list.
        /// </summary>
        public List<AllergenForRestaurantViewModel> AllergenForRestaurant
        {
            get
            {
                return _allergenForRestaurant;
            }
            set
            {
                SetProperty(ref _allergenForRestaurant, value);
            }
        }

        public List<RestaurantReviewViewModel> Reviews
        {
            get
            {
                return _reviews;
            }
            set
            {
                SetProperty(ref _reviews, value);
            }
        }

        /// <summary>
        /// Drives IsSpecializedMenusVisible. Only the count of the list matters to Setup.
        /// </summary>
        public List<RestaurantLinksViewModel> Links
        {
            get
            {
                return _links;
            }
            set
            {
                SetProperty(ref _links, value);
            }
        }

        /// <summary>
        /// Source for the five advanced slots. Entries past the fifth are never shown. Each of the
        /// first five entries needs a non-null Title, because Setup calls ToUpper on it.
        /// </summary>
        public List<RestaurantLinksViewModel> AdvancedLinks
        {
            get
            {
                return _advancedLinks;
            }
            set
            {
                SetProperty(ref _advancedLinks, value);
            }
        }

        /// <summary>
        /// After Setup, holds the upper-cased Title of AdvancedLinks[0], or empty text when the
        /// list has no first entry.
        /// </summary>
        public string Advanced1Text
        {
            get
            {
                return _advanced1Text;
            }
            set
            {
                SetProperty(ref _advanced1Text, value);
            }
        }

        /// <summary>
        /// Holds the upper-cased title of the second entry, or empty text when the list has fewer
        /// than two entries.
        /// </summary>
        public string Advanced2Text
        {
            get
            {
                return _advanced2Text;
            }
            set
            {
                SetProperty(ref _advanced2Text, value);
            }
        }
        /// <summary>
        /// Holds the upper-cased third title, or empty text for lists shorter than three.
        /// </summary>
        public string Advanced3Text
        {
            get
            {
                return _advanced3Text;
            }
            set
            {
                SetProperty(ref _advanced3Text, value);
            }
        }
        /// <summary>
        /// Holds the upper-cased fourth title, or empty text for lists shorter than four.
        /// </summary>
        public string Advanced4Text
        {
            get
            {
                return _advanced4Text;
            }
            set
            {
                SetProperty(ref _advanced4Text, value);
            }
        }
        /// <summary>
        /// Holds the upper-cased fifth title. It is filled when the list has five or more entries.
        /// </summary>
        public string Advanced5Text
        {
            get
            {
                return _advanced5Text;
            }
            set
            {
                SetProperty(ref _advanced5Text, value);
            }
        }
        
        /// <summary>
        /// Holds the Url of AdvancedLinks[0], copied as is. The entry needs a non-null Url, because
        /// ExecuteAdvancedMenuCommand reads its Length when the slot is clicked.
        /// </summary>
        public string Advanced1Link
        {
            get
            {
                return _advanced1Link;
            }
            set
            {
                SetProperty(ref _advanced1Link, value);
            }
        }

        /// <summary>
        /// Holds the second entry's Url, or empty text when there is no second entry.
        /// </summary>
        public string Advanced2Link
        {
            get
            {
                return _advanced2Link;
            }
            set
            {
                SetProperty(ref _advanced2Link, value);
            }
        }
        /// <summary>
        /// Holds the third entry's Url, or empty text when the list is shorter.
        /// </summary>
        public string Advanced3Link
        {
            get
            {
                return _advanced3Link;
            }
            set
            {
                SetProperty(ref _advanced3Link, value);
            }
        }

        /// <summary>
        /// Holds the fourth entry's Url, or empty text when the list is shorter.
        /// </summary>
        public string Advanced4Link
        {
            get
            {
                return _advanced4Link;
            }
            set
            {
                SetProperty(ref _advanced4Link, value);
            }
        }
        /// <summary>
        /// Holds the fifth entry's Url. It is filled when the list has five or more entries.
        /// </summary>
        public string Advanced5Link
        {
            get
            {
                return _advanced5Link;
            }
            set
            {
                SetProperty(ref _advanced5Link, value);
            }
        }
        
        /// <summary>
        /// True only while slot 1 holds an entry. Setup resets it to false before refilling it.
        /// </summary>
        public bool Advanced1Display
        {
            get
            {
                return _advanced1Display;
            }
            set
            {
                SetProperty(ref _advanced1Display, value);
            }
        }

        /// <summary>
        /// True when AdvancedLinks has at least two entries.
        /// </summary>
        public bool Advanced2Display
        {
            get
            {
                return _advanced2Display;
            }
            set
            {
                SetProperty(ref _advanced2Display, value);
            }
        }
        /// <summary>
        /// True when AdvancedLinks has at least three entries.
        /// </summary>
        public bool Advanced3Display
        {
            get
            {
                return _advanced3Display;
            }
            set
            {
                SetProperty(ref _advanced3Display, value);
            }
        }
        /// <summary>
        /// True when AdvancedLinks has at least four entries.
        /// </summary>
        public bool Advanced4Display
        {
            get
            {
                return _advanced4Display;
            }
            set
            {
                SetProperty(ref _advanced4Display, value);
            }
        }
        /// <summary>
        /// True when AdvancedLinks has five or more entries.
        /// </summary>
        public bool Advanced5Display
        {
            get
            {
                return _advanced5Display;
            }
            set
            {
                SetProperty(ref _advanced5Display, value);
            }
        }

        /// <summary>
        /// Setup needs a non-null list with at least one entry to show the social media section.
        /// </summary>
        public List<SocialLinksViewModel> SocialLinks
        {
            get
            {
                return _socialLinks;
            }
            set
            {
                SetProperty(ref _socialLinks, value);
            }
        }
        /// <summary>
        /// Setup reads only the count of this list, for IsBadgesVisible.
        /// </summary>
        public List<string> BadgeLinks
        {
            get
            {
                return _badgeLinks;
            }
            set
            {
                SetProperty(ref _badgeLinks, value);
            }
        }
        /// <summary>
        /// Setup does not read this list. The awards popup command receives individual
        /// BadgeRestaurantModel items instead.
        /// </summary>
        public List<BadgeViewModel> Badges
        {
            get
            {
                return _badges;
            }
            set
            {
                SetProperty(ref _badges, value);
            }
        }
        /// <summary>
        /// Not assigned in this class, so it stays null unless a caller sets it.
        /// </summary>
        public string FavoriteImage
        {
            get
            {
                return _favoriteImage;
            }
            set
            {
                SetProperty(ref _favoriteImage, value);
            }
        }
        /// <summary>
        /// Reassigned on every Setup call from CommonRestaurantBindings, so a value set directly is
        /// overwritten by the next Setup.
        /// </summary>
        public string RestaurantImage
        {
            get
            {
                return _restaurantImage;
            }
            set
            {
                SetProperty(ref _restaurantImage, value);
            }
        }
        /// <summary>
        /// Assigned by callers. Nothing in this class computes or formats it.
        /// </summary>
        public double Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                SetProperty(ref _distance, value);
            }
        }
        /// <summary>
        /// Caller-supplied text. It is not derived from Distance here, so the two can disagree.
        /// </summary>
        public string DistanceToDisplay
        {
            get
            {
                return _distanceToDisplay;
            }
            set
            {
                SetProperty(ref _distanceToDisplay, value);
            }
        }
        /// <summary>
        /// A caller-assigned value. This class never reads it.
        /// </summary>
        public double SortScore
        {
            get
            {
                return _sortScore;
            }
            set
            {
                SetProperty(ref _sortScore, value);
            }
        }


        /// <summary>
        /// A caller-set flag. Setting it does not call ProcessRandomlyPromotedPreferredPartner or
        /// change any colour.
        /// </summary>
        public bool IsPreferredRandomSelected
        {
            get
            {
                return _isPreferredRandomSelected;
            }
            set
            {
                SetProperty(ref _isPreferredRandomSelected, value);
            }
        }
        /// <summary>
        /// Caller-supplied text. This class does not build it from the address or the coordinates.
        /// </summary>
        public string DirectionsText
        {
            get
            {
                return _directionsText;
            }
            set
            {
                SetProperty(ref _directionsText, value);
            }
        }

        /// <summary>
        /// True after ProcessRandomlyPromotedPreferredPartner and false after either normal
        /// Process* method. It reflects the last styling call, not IsPreferredPartner.
        /// </summary>
        public bool DisplayIsPreferredPartnerText
        {
            get
            {
                return _displayIsPreferredPartnerText;
            }
            set
            {
                SetProperty(ref _displayIsPreferredPartnerText, value);
            }
        }

        /// <summary>
        /// Each colour is set only by the Process* methods, which parse hex constants from
        /// ConstValues.
        /// </summary>
        public Color RestaurantBorderColor
        {
            get
            {
                return _restaurantBorderColor;
            }
            set
            {
                SetProperty(ref _restaurantBorderColor, value);
            }
        }

        public Color RestaurantBackgroundColor
        {
            get
            {
                return _restaurantBackgroundColor;
            }
            set
            {
                SetProperty(ref _restaurantBackgroundColor, value);
            }
        }

        public Color RestaurantTextColor
        {
            get
            {
                return _restaurantTextColor;
            }
            set
            {
                SetProperty(ref _restaurantTextColor, value);
            }
        }

        public Color RatingsOutlineColor
        {
            get
            {
                return _ratingsOutlineColor;
            }
            set
            {
                SetProperty(ref _ratingsOutlineColor, value);
            }
        }

        public Color LinkTextColor
        {
            get
            {
                return _linkTextColor;
            }
            set
            {
                SetProperty(ref _linkTextColor, value);
            }
        }

        /// <summary>
        /// Image name for the leftmost overall star: full from a rating of 0.75, empty at 0.25 or
        /// below, and half between those values.
        /// </summary>
        public string OverallRatingStar1
        {
            get
            {
                return _overallRatingStar1;
            }
            set
            {
                SetProperty(ref _overallRatingStar1, value);
            }
        }

        /// <summary>
        /// Second overall star: full from 1.75, empty at or below 1.25, and half between.
        /// </summary>
        public string OverallRatingStar2
        {
            get
            {
                return _overallRatingStar2;
            }
            set
            {
                SetProperty(ref _overallRatingStar2, value);
            }
        }

        /// <summary>
        /// Third overall star: full from 2.75, empty at or below 2.25, and half between.
        /// </summary>
        public string OverallRatingStar3
        {
            get
            {
                return _overallRatingStar3;
            }
            set
            {
                SetProperty(ref _overallRatingStar3, value);
            }
        }

        /// <summary>
        /// Fourth overall star: full from 3.75, empty at or below 3.25, and half between.
        /// </summary>
        public string OverallRatingStar4
        {
            get
            {
                return _overallRatingStar4;
            }
            set
            {
                SetProperty(ref _overallRatingStar4, value);
            }
        }

        /// <summary>
        /// Fifth overall star: a rating of 4.75 already gives full. A rating of 4.3 gives half, and
        /// 4.25 gives empty.
        /// </summary>
        public string OverallRatingStar5
        {
            get
            {
                return _overallRatingStar5;
            }
            set
            {
                SetProperty(ref _overallRatingStar5, value);
            }
        }

        /// <summary>
        /// Leftmost chain star. It uses the same thresholds as OverallRatingStar1 but reads
        /// ChainRating.
        /// </summary>
        public string ChainRatingStar1
        {
            get
            {
                return _chainRatingStar1;
            }
            set
            {
                SetProperty(ref _chainRatingStar1, value);
            }
        }

        /// <summary>
        /// Second chain star: full from 1.75, empty at or below 1.25.
        /// </summary>
        public string ChainRatingStar2
        {
            get
            {
                return _chainRatingStar2;
            }
            set
            {
                SetProperty(ref _chainRatingStar2, value);
            }
        }

        /// <summary>
        /// Third chain star: full from 2.75, empty at or below 2.25.
        /// </summary>
        public string ChainRatingStar3
        {
            get
            {
                return _chainRatingStar3;
            }
            set
            {
                SetProperty(ref _chainRatingStar3, value);
            }
        }

        /// <summary>
        /// Fourth chain star: full from 3.75, empty at or below 3.25.
        /// </summary>
        public string ChainRatingStar4
        {
            get
            {
                return _chainRatingStar4;
            }
            set
            {
                SetProperty(ref _chainRatingStar4, value);
            }
        }

        /// <summary>
        /// Fifth chain star: full from 4.75, empty at or below 4.25.
        /// </summary>
        public string ChainRatingStar5
        {
            get
            {
                return _chainRatingStar5;
            }
            set
            {
                SetProperty(ref _chainRatingStar5, value);
            }
        }

        /// <summary>
        /// Both the promoted style and the normal style assign the same "opentable" name, so this
        /// icon does not change with styling.
        /// </summary>
        public string OpenTableImage
        {
            get
            {
                return _openTableImage;
            }
            set
            {
                SetProperty(ref _openTableImage, value);
            }
        }

        /// <summary>
        /// White on the promoted style and blue on the normal style.
        /// </summary>
        public string ViewMenuImage
        {
            get
            {
                return _viewMenuImage;
            }
            set
            {
                SetProperty(ref _viewMenuImage, value);
            }
        }

        /// <summary>
        /// White on the promoted style and blue on the normal style.
        /// </summary>
        public string RateNowImage
        {
            get
            {
                return _rateNowImage;
            }
            set
            {
                SetProperty(ref _rateNowImage, value);
            }
        }

        /// <summary>
        /// White on the promoted style and blue on the normal style.
        /// </summary>
        public string CallNowImage
        {
            get
            {
                return _callNowImage;
            }
            set
            {
                SetProperty(ref _callNowImage, value);
            }
        }

        /// <summary>
        /// Set by Setup rather than by the Process* methods, so this icon keeps the blue name even
        /// on the promoted dark background.
        /// </summary>
        public string WebsiteImage
        {
            get
            {
                return _websiteImage;
            }
            set
            {
                SetProperty(ref _websiteImage, value);
            }
        }

        /// <summary>
        /// Set by Setup to "iam" or "iampreferred", depending on IsPreferredPartner.
        /// </summary>
        public string IAMImage
        {
            get
            {
                return _iamImage;
            }
            set
            {
                SetProperty(ref _iamImage, value);
            }
        }

        /// <summary>
        /// Like WebsiteImage, this name is fixed by Setup to the blue variant whatever styling is
        /// applied.
        /// </summary>
        public string ShareNowImage
        {
            get
            {
                return _shareNowImage;
            }
            set
            {
                SetProperty(ref _shareNowImage, value);
            }
        }



        /// <summary>
        /// Derives every display-only property from the loaded data. It always returns true. Run it
        /// again after changing the data, because the flags and star images are snapshots and are
        /// not recomputed automatically.
        /// </summary>
        public bool Setup()
        {
            // The restaurant image is chosen by the shared binding helper from this instance's
            // current data, so the data must be populated before this call.
            this.RestaurantImage = CommonRestaurantBindings.RestaurantImageToDisplay(this);
            // Setup writes no property that the Process* methods write, so calling Setup after
            // ProcessRandomlyPromotedPreferredPartner keeps that method's white icons and colours
            // intact.
            this.WebsiteImage = "computer4icon256blue";
            this.ShareNowImage = "share4icon256_blue";
            // The default badge image is set first and then replaced for preferred partners, so a
            // non-partner always ends up with "iam".
            this.IAMImage = "iam";

            if (this.IsPreferredPartner)
            {
                this.IAMImage = "iampreferred";
            }

            // A rating of exactly 0 is treated as "no reviews yet". It shows the first-to-review
            // prompt instead of the review count, and these two flags are always opposites.
            this.FirstToReviewVisibility = this.OverallRating == 0;

            // For example, a rating of 3.2 shows the review count and hides the prompt, and a
            // rating of 0 does the reverse.
            this.ReviewCountVisibility = this.OverallRating > 0;

            // The detail-page prompt needs a loaded, empty review list. A null Reviews list hides
            // the prompt instead of showing it.
            this.FirstToReviewInDetailVisibility = this.Reviews != null && this.Reviews.Count == 0;

            // A chain with ChainRating 0 shows no chain stars, even when IsChain is true.
            this.IsChainVisible = this.ChainRating > 0;

            // A null AllergenForRestaurant list is tested first, so Count is read only on a real
            // list.
            this.IsAllergenListVisible = this.AllergenForRestaurant != null && this.AllergenForRestaurant.Count > 0;

            // The reservation button needs both an OpenTable record and a non-empty reservation
            // URL.
            this.IsOpenTableVisible = this.OpenTable != null && !string.IsNullOrEmpty(this.OpenTable.ReservationUrl);

            // Rate and favourite are shown on every listing, whatever the data holds.
            this.IsRateNowVisible = true;

            // A Phone of null or "" hides the call button. Any other text, even a single space,
            // shows it.
            this.IsCallNowVisible = !string.IsNullOrEmpty(this.Phone);

            this.IsFavoriteVisible = true;

            // Website uses IsNullOrEmpty, whereas the five URL checks below spell out the null and
            // Length tests. Both forms give the same result for null and for empty text.
            this.IsWebsiteVisible = !string.IsNullOrEmpty(this.Website);

            // These null-and-Length tests accept whitespace-only text, just as IsNullOrEmpty
            // would.
            this.IsGiftCardVisible = this.GiftCardUrl != null && this.GiftCardUrl.Length > 0;

            this.IsGlutenFreeMenuVisible = this.GlutenFreeMenuUrl != null && this.GlutenFreeMenuUrl.Length > 0;

            this.IsNutritionInfoUrlVisible = this.NutritionInfoUrl != null && this.NutritionInfoUrl.Length > 0;

            this.IsKidsMenuUrlVisible = this.KidsMenuUrl != null && this.KidsMenuUrl.Length > 0;

            this.IsRecipesUrlVisible = this.RecipesUrl != null && this.RecipesUrl.Length > 0;

            // Only the count of Links matters here. The entries themselves are not inspected.
            this.IsSpecializedMenusVisible = this.Links != null && this.Links.Count > 0;

            // A commitment message of null or "" hides the statement.
            this.IsCommitmentStatementVisible = !string.IsNullOrEmpty(this.AllergyCommitmentMessage);

            // A null or empty interactive menu value hides the interactive allergen menu.
            this.IsInteractiveAllergenMenuVisible = !string.IsNullOrEmpty(this.InteractiveAllergenMenu);

            // Take-out visibility is keyed on PromoText, not on TakeOutMessage.
            this.IsTakeOutMessageVisible = !string.IsNullOrEmpty(this.PromoText);

            // SocialLinks needs at least one entry. The separate social URL properties are not
            // consulted.
            this.IsSocialMediaVisible = this.SocialLinks != null && this.SocialLinks.Count > 0;

            // BadgeLinks needs at least one entry. The Badges list is not consulted.
            this.IsBadgesVisible = this.BadgeLinks != null && this.BadgeLinks.Count > 0;

            // Each star receives its own index, 0 through 4, so one rating fills the stars from
            // left to right. For example, 2.5 gives full, full, half, empty, empty.
            this.OverallRatingStar1 = CalculateStar(this.OverallRating, 0);
            // For a rating of 3.6, stars one to three are full (3.6 ≥ 0.75, 1.75 and 2.75), star
            // four is half, and star five is empty because 3.6 ≤ 4.25.
            this.OverallRatingStar2 = CalculateStar(this.OverallRating, 1);
            this.OverallRatingStar3 = CalculateStar(this.OverallRating, 2);
            this.OverallRatingStar4 = CalculateStar(this.OverallRating, 3);
            this.OverallRatingStar5 = CalculateStar(this.OverallRating, 4);

            // Chain stars use the same thresholds. A ChainRating of 0 gives five empty stars, but
            // IsChainVisible hides them in that case.
            this.ChainRatingStar1 = CalculateStar(this.ChainRating, 0);
            // For a ChainRating of 4.3, chain stars one to four are full, and star five is half
            // because 4.3 is above 4.25 and below 4.75.
            this.ChainRatingStar2 = CalculateStar(this.ChainRating, 1);
            this.ChainRatingStar3 = CalculateStar(this.ChainRating, 2);
            this.ChainRatingStar4 = CalculateStar(this.ChainRating, 3);
            this.ChainRatingStar5 = CalculateStar(this.ChainRating, 4);

            // Every advanced slot is cleared to an empty string before it is refilled. This stops
            // a repeated Setup from leaving links from earlier data behind. It also keeps
            // ExecuteAdvancedMenuCommand from reading a null link for an unused slot, since that
            // method checks uri.Length.
            this.Advanced1Text = string.Empty;
            this.Advanced2Text = string.Empty;
            this.Advanced3Text = string.Empty;
            this.Advanced4Text = string.Empty;
            this.Advanced5Text = string.Empty;

            this.Advanced1Link = string.Empty;
            this.Advanced2Link = string.Empty;
            this.Advanced3Link = string.Empty;
            this.Advanced4Link = string.Empty;
            this.Advanced5Link = string.Empty;

            // The display flags are cleared together with the text, so no slot can show without
            // fresh text and a fresh link.
            this.Advanced1Display = false;
            this.Advanced2Display = false;
            this.Advanced3Display = false;
            this.Advanced4Display = false;
            this.Advanced5Display = false;

            // A null or empty AdvancedLinks list leaves every slot cleared. With more than five
            // entries, only the first five are shown and the rest are ignored.
            if (this.AdvancedLinks != null)
            {
                // The test is strictly greater than five. A list of exactly five entries goes
                // through case 5 below, which fills the same five slots.
                if (this.AdvancedLinks.Count > 5)
                {
                    // Titles are upper-cased for display. The same upper-cased text is also sent
                    // as the analytics label when the link is clicked.
                    this.Advanced1Text = this.AdvancedLinks[0].Title.ToUpper();
                    this.Advanced2Text = this.AdvancedLinks[1].Title.ToUpper();
                    this.Advanced3Text = this.AdvancedLinks[2].Title.ToUpper();
                    this.Advanced4Text = this.AdvancedLinks[3].Title.ToUpper();
                    this.Advanced5Text = this.AdvancedLinks[4].Title.ToUpper();

                    // URLs are copied unchanged, without trimming or validation. A malformed one
                    // fails only later, when it is clicked.
                    this.Advanced1Link = this.AdvancedLinks[0].Url;
                    this.Advanced2Link = this.AdvancedLinks[1].Url;
                    this.Advanced3Link = this.AdvancedLinks[2].Url;
                    this.Advanced4Link = this.AdvancedLinks[3].Url;
                    this.Advanced5Link = this.AdvancedLinks[4].Url;

                    // All five slots are shown here, because the list holds more entries than
                    // there are slots.
                    this.Advanced1Display = true;
                    this.Advanced2Display = true;
                    this.Advanced3Display = true;
                    this.Advanced4Display = true;
                    this.Advanced5Display = true;
                }
                else
                {
                    // Slots are filled in list order, so slot N always shows entry N-1. Count 0
                    // matches no case and leaves all slots empty.
                    switch (this.AdvancedLinks.Count)
                    {
                        // Count 1 shows slot 1 only. Slots 2 to 5 keep the empty text and the
                        // false flags set above.
                        case 1:
                            this.Advanced1Text = this.AdvancedLinks[0].Title.ToUpper();
                            this.Advanced1Link = this.AdvancedLinks[0].Url;
                            this.Advanced1Display = true;
                            break;
                        // Count 2 fills slots 1 and 2 and leaves slots 3 to 5 hidden.
                        case 2:
                            this.Advanced1Text = this.AdvancedLinks[0].Title.ToUpper();
                            this.Advanced2Text = this.AdvancedLinks[1].Title.ToUpper();
                            this.Advanced1Link = this.AdvancedLinks[0].Url;
                            this.Advanced2Link = this.AdvancedLinks[1].Url;
                            this.Advanced1Display = true;
                            this.Advanced2Display = true;
                            break;
                        // Count 3 fills slots 1 to 3.
                        case 3:
                            this.Advanced1Text = this.AdvancedLinks[0].Title.ToUpper();
                            this.Advanced2Text = this.AdvancedLinks[1].Title.ToUpper();
                            this.Advanced3Text = this.AdvancedLinks[2].Title.ToUpper();
                            this.Advanced1Link = this.AdvancedLinks[0].Url;
                            this.Advanced2Link = this.AdvancedLinks[1].Url;
                            this.Advanced3Link = this.AdvancedLinks[2].Url;
                            this.Advanced1Display = true;
                            this.Advanced2Display = true;
                            this.Advanced3Display = true;
                            break;
                        // Count 4 fills slots 1 to 4 and leaves slot 5 hidden.
                        case 4:
                            this.Advanced1Text = this.AdvancedLinks[0].Title.ToUpper();
                            this.Advanced2Text = this.AdvancedLinks[1].Title.ToUpper();
                            this.Advanced3Text = this.AdvancedLinks[2].Title.ToUpper();
                            this.Advanced4Text = this.AdvancedLinks[3].Title.ToUpper();
                            this.Advanced1Link = this.AdvancedLinks[0].Url;
                            this.Advanced2Link = this.AdvancedLinks[1].Url;
                            this.Advanced3Link = this.AdvancedLinks[2].Url;
                            this.Advanced4Link = this.AdvancedLinks[3].Url;
                            this.Advanced1Display = true;
                            this.Advanced2Display = true;
                            this.Advanced3Display = true;
                            this.Advanced4Display = true;
                            break;
                        // Count 5 gives the same result as the more-than-five branch.
                        case 5:
                            {
                                this.Advanced1Text = this.AdvancedLinks[0].Title.ToUpper();
                                this.Advanced2Text = this.AdvancedLinks[1].Title.ToUpper();
                                this.Advanced3Text = this.AdvancedLinks[2].Title.ToUpper();
                                this.Advanced4Text = this.AdvancedLinks[3].Title.ToUpper();
                                this.Advanced5Text = this.AdvancedLinks[4].Title.ToUpper();
                                this.Advanced1Link = this.AdvancedLinks[0].Url;
                                this.Advanced2Link = this.AdvancedLinks[1].Url;
                                this.Advanced3Link = this.AdvancedLinks[2].Url;
                                this.Advanced4Link = this.AdvancedLinks[3].Url;
                                this.Advanced5Link = this.AdvancedLinks[4].Url;
                                this.Advanced1Display = true;
                                this.Advanced2Display = true;
                                this.Advanced3Display = true;
                                this.Advanced4Display = true;
                                this.Advanced5Display = true;
                            }
                            break;
                    }
                }
            }

            // The return value is constant and carries no information about the data.
            return true;
        }

        /// <summary>
        /// Styling for a preferred partner picked for promotion: white text, borders and icons on a
        /// dark blue background, plus the partner label. Calling this replaces any earlier Process*
        /// styling, because every colour and icon is overwritten.
        /// </summary>
        public bool ProcessRandomlyPromotedPreferredPartner()
        {
            // Each colour comes from a ConstValues hex string and is parsed by Color.FromHex on
            // every call.
            this.RestaurantBorderColor = Color.FromHex(ConstValues.BORDERCOLOR_LISTING_PREFERRREDPARTNER);
            this.RestaurantBackgroundColor = Color.FromHex(ConstValues.BACKGROUNDCOLOR_LISTING_PREFERRREDPARTNER);
            this.RestaurantTextColor = Color.FromHex(ConstValues.TEXTCOLOR_LISTING_PREFERRREDPARTNER);
            this.LinkTextColor = Color.FromHex(ConstValues.LINKCOLOR_LISTING_PREFERRREDPARTNER);
            this.RatingsOutlineColor = Color.FromHex(ConstValues.OUTLINECOLOR_LISTING_PREFERRREDPARTNER);

            // The four icon names written here are the white variants, apart from the shared
            // OpenTable image.
            this.OpenTableImage = "opentable";
            this.ViewMenuImage = "book15icon256white";
            this.RateNowImage = "star2icon256_white";
            this.CallNowImage = "phone5icon256_white";
            // Only this styling call switches the partner label on. IsPreferredPartner is not
            // checked here.
            this.DisplayIsPreferredPartnerText = true;

            return true;
        }

        /// <summary>
        /// Standard listing styling: dark blue text on a pale background, with red link text and
        /// blue icons. It also turns the partner label off.
        /// </summary>
        public bool ProcessNormalReviewedListing()
        {
            // These are the normal hex constants, the counterparts of the preferred-partner ones
            // above.
            this.RestaurantBorderColor = Color.FromHex(ConstValues.BORDERCOLOR_LISTING_NORMAL);
            this.RestaurantBackgroundColor = Color.FromHex(ConstValues.BACKGROUNDCOLOR_LISTING_NORMAL);
            this.RestaurantTextColor = Color.FromHex(ConstValues.TEXTCOLOR_LISTING_NORMAL);
            this.LinkTextColor = Color.FromHex(ConstValues.LINKCOLOR_LISTING_NORMAL);
            this.RatingsOutlineColor = Color.FromHex(ConstValues.OUTLINECOLOR_LISTING_NORMAL);
            // The OpenTable image is the same as in the promoted style. Only the other three icons
            // switch between white and blue.
            this.OpenTableImage = "opentable";
            this.ViewMenuImage = "book15icon256blue";
            this.RateNowImage = "star2icon256_blue";
            this.CallNowImage = "phone5icon256_blue";
            // Turning the label off here clears a label left on by an earlier promoted styling.
            this.DisplayIsPreferredPartnerText = false;

            return true;
        }

        /// <summary>
        /// Unreviewed listings currently share the reviewed styling exactly. Any difference between
        /// the two belongs here.
        /// </summary>
        public bool ProcessNormalUnreviewedListing()
        {
            // Delegates completely. The inner method's return value is ignored, since both methods
            // return true.
            this.ProcessNormalReviewedListing();

            return true;
        }

        /// <summary>
        /// Each command is created on first read and then cached, so bindings that read it
        /// repeatedly get the same instance.
        /// </summary>
        private Command _openTableCommand;
        /// <summary>
        /// The canExecute delegate always returns true, so the button is never disabled. The
        /// parameter comes from the binding and is typed RestaurantViewModel.
        /// </summary>
        public Command GetOpenTableCommand
        {
            get
            {
                return _openTableCommand ?? (_openTableCommand = new Command<RestaurantViewModel>(async (m) => await ExecuteOpenTableCommand(m), (m) => true));
            }
        }

        /// <summary>
        /// A null parameter is ignored. Otherwise the work goes to ParentListingViewModel, which
        /// must be assigned before any button command fires.
        /// </summary>
        private async Task ExecuteOpenTableCommand(RestaurantViewModel model)
        {
            if (model != null)
            {
                // Forwards the parameter rather than this instance, so the parent acts on
                // whichever listing the binding passed.
                ParentListingViewModel.ExecuteOpenTableCommand(model);
            }
        }

        private Command _viewMenuCommand;
        public Command GetViewMenuCommand
        {
            get
            {
                // Follows the same caching and always-enabled pattern as the open-table command.
                return _viewMenuCommand ?? (_viewMenuCommand = new Command<RestaurantViewModel>(async (m) => await ExecuteViewMenuCommand(m), (m) => true));
            }
        }

        private async Task ExecuteViewMenuCommand(RestaurantViewModel model)
        {
            if (model != null)
            {
                // The parent decides which menu opens. HasFoodMenu and FoodMenuId are not checked
                // before the call.
                ParentListingViewModel.ExecuteViewMenuCommand(model);
            }
        }

        private Command _rateNowCommand;
        public Command GetRateNowCommand
        {
            get
            {
                // Cached on first read and always enabled, like the other button commands.
                return _rateNowCommand ?? (_rateNowCommand = new Command<RestaurantViewModel>(async (m) => await ExecuteRateNowCommand(m), (m) => true));
            }
        }

        private async Task ExecuteRateNowCommand(RestaurantViewModel model)
        {
            if (model != null)
            {
                // Forwards a non-null model. Rating itself is handled by the parent.
                ParentListingViewModel.ExecuteRateNowCommand(model);
            }
        }

        private Command _callNowCommand;
        public Command GetCallNowCommand
        {
            get
            {
                // The lambda calls ExecuteGetCallNowCommand, the public handler below.
                return _callNowCommand ?? (_callNowCommand = new Command<RestaurantViewModel>(async (m) => await ExecuteGetCallNowCommand(m), (m) => true));
            }
        }

        /// <summary>
        /// Public, unlike the open-table and menu handlers, so other code can trigger the same
        /// forwarding directly.
        /// </summary>
        public async Task ExecuteGetCallNowCommand(RestaurantViewModel model)
        {
            if (model != null)
            {
                // Forwards the model. IsCallNowVisible is not checked here.
                ParentListingViewModel.ExecuteGetCallNowCommand(model);
            }
        }

        private Command _favoriteCommand;
        /// <summary>
        /// The favourite command delegates the same way as the other button commands.
        /// </summary>
        public Command GetFavoriteCommand
        {
            get
            {
                return _favoriteCommand ?? new Command<RestaurantViewModel>(async (m) => await ExecuteGetFavoriteCommand(m), (m) => true);
            }
        }

        /// <summary>
        /// A public handler that forwards a non-null model to the parent's favourite handler.
        /// </summary>
        public async Task ExecuteGetFavoriteCommand(RestaurantViewModel model)
        {
            if (model != null)
            {
                ParentListingViewModel.ExecuteGetFavoriteCommand(model);
            }
        }

        private Command _getInteractiveMenuCommand;
        public Command GetInteractiveMenuCommand
        {
            get
            {
                // The parameter is named s here but is still typed RestaurantViewModel.
                return _getInteractiveMenuCommand ?? (_getInteractiveMenuCommand = new Command<RestaurantViewModel>(async (s) => await ExecuteInteractiveMenuCommand(s), (s) => true));
            }
        }

        private async Task ExecuteInteractiveMenuCommand(RestaurantViewModel model)
        {
            if (model != null)
            {
                // Forwards a non-null model whether or not InteractiveAllergenMenu has text.
                ParentListingViewModel.ExecuteInteractiveMenuCommand(model);
            }
        }

        private Command _getAdvancedMenuCommand;
        public Command GetAdvancedMenuCommand
        {
            get
            {
                // Typed Command<string>, because the parameter is the slot number as text, not a
                // view model.
                return _getAdvancedMenuCommand ?? (_getAdvancedMenuCommand = new Command<string>(async (s) => await ExecuteAdvancedMenuCommand(s), (s) => true));
            }
        }

        /// <summary>
        /// The position arrives as the string "1" to "5" from the binding's command parameter. Any
        /// other value leaves uri empty, and the click does nothing.
        /// </summary>
        private async Task ExecuteAdvancedMenuCommand(string advancedPosition)
        {
            string uri = "";
            string text = "";
            // Matching is exact and ordinal. For example, "3" reads Advanced3Link and
            // Advanced3Text, while "03" or "3 " matches no case.
            switch (advancedPosition)
            {
                case "1":
                    uri = Advanced1Link;
                    text = Advanced1Text;
                    break;
                case "2":
                    uri = Advanced2Link;
                    text = Advanced2Text;
                    break;
                case "3":
                    uri = Advanced3Link;
                    text = Advanced3Text;
                    break;
                case "4":
                    uri = Advanced4Link;
                    text = Advanced4Text;
                    break;
                case "5":
                    uri = Advanced5Link;
                    text = Advanced5Text;
                    break;
            }

            // An empty link means the slot was cleared by Setup, so nothing is tracked or opened.
            // The analytics event is sent before the browser opens, so the click is recorded even
            // if the app loses focus.
            if (uri.Length > 0)
            {
                // Sends category "Detail Page", an action made of the slot text plus " Click" (for
                // example "MENU Click"), and a label built from this instance's address.
                GoogleAnalytics.Current.Tracker.SendEvent("Detail Page", text + " Click", GetAddressForGA(this));
                // new Uri throws on a link that is not an absolute URI. Links must therefore be
                // stored as full URLs.
                Device.OpenUri(new Uri(uri));
            }
        }

        /// <summary>
        /// Builds the analytics label as "description | line1 | city, state postcode", for example
        /// "Cafe | 1 Main St | Springfield, IL 62701". Missing address parts become empty text, and
        /// the separators stay in place.
        /// </summary>
        private string GetAddressForGA(RestaurantViewModel RestaurantVM)
        {
            // Description has no ?? fallback, but string.Format writes a null argument as empty
            // text, so the label comes out the same.
            return string.Format("{0} | {1} | {2}, {3} {4}", RestaurantVM.Description, RestaurantVM.AddressLine1 ?? "" , RestaurantVM.AddressCity ?? "", RestaurantVM.AddressState ?? "", RestaurantVM.AddressPostalCode ?? "");
        }

        private Command _viewMenuUrlCommand;
        public Command GetViewMenuUrlCommand
        {
            get
            {
                // The parameter type here is HelpfulLinkRestaurantModel, unlike the other button
                // commands.
                return _viewMenuUrlCommand ?? (_viewMenuUrlCommand = new Command<HelpfulLinkRestaurantModel>(async (s) => await ExecuteViewMenuUrlCommand(s), (s) => true));
            }
        }

        /// <summary>
        /// Links without a URL are ignored, so the parent never receives a link it cannot open.
        /// </summary>
        private async Task ExecuteViewMenuUrlCommand(HelpfulLinkRestaurantModel model)
        {
            if(model.HelpfulLink != null && model.HelpfulLink.Url != null)
            {
                // The whole model is forwarded, not only its URL.
                ParentListingViewModel.ExecuteUrlLinksCommand(model);
            }
        }

        private Command _popupCommand;
        public Command GetPopupMessageCommand
        {
            get
            {
                // Cached on first read and always enabled.
                return _popupCommand ?? (_popupCommand = new Command<RestaurantViewModel>(async (msg) => await ExecutePopupMessageCommand(msg), (msg) => true));
            }
        }

        /// <summary>
        /// There is no null check here, unlike the button commands. The parent receives whatever
        /// the binding passes.
        /// </summary>
        public async Task ExecutePopupMessageCommand(RestaurantViewModel vm)
        {
            // Forwards vm as received.
            ParentListingViewModel.ExecutePopupMessageCommand(vm);
        }


        /// <summary>
        /// A new command is built on every read.
        /// </summary>
        public Command GetAwardsPopupCommand
        {
            get
            {
                // The award comes from the binding and is passed on without a null check.
                return new Command<BadgeRestaurantModel>(async (award) => await ExecuteAwardsPopupCommand(award), (award) => true);
            }
        }

        public async Task ExecuteAwardsPopupCommand(BadgeRestaurantModel award)
        {
            // Forwards the award as received.
            ParentListingViewModel.ExecuteAwardsPopupCommand(award);
        }

        /// <summary>
        /// A new command is built on every read. Tapping a listing opens its detail page.
        /// </summary>
        public Command SelectedRestaurantCommand
        {
            get
            {
                // The parameter is the tapped listing, which may differ from this instance.
                return new Command<RestaurantViewModel>(async (r) => await GetSelectedRestaurant(r), (r) => true);
            }
        }

        /// <summary>
        /// The detail page receives this same instance, not a copy. Its ParentListingViewModel is
        /// replaced with a new listing view model, so the commands of this instance route to that
        /// new listing from then on.
        /// </summary>
        public async Task GetSelectedRestaurant(RestaurantViewModel model)
        {
            await this.Navigation.PushAsync<RestaurantDetailViewModel>((vm, page) =>
            {
                // The detail view model holds the same object by reference, so property changes
                // made on the detail page are visible wherever that listing is shown.
                vm.Restaurant = model;
                // After this line, commands fired from this listing reach the new
                // RestaurantListingViewModel2, not the list page's parent.
                vm.Restaurant.ParentListingViewModel = new RestaurantListingViewModel2();
                // The detail page is told not to refresh, so it shows the data already held in
                // this instance.
                vm.RequireRefesh = false;
            }, true);
        }

        /// <summary>
        /// Maps a rating to the image for one of five stars. checkAmount is the star's zero-based
        /// index. A star is full when the rating reaches index + 0.75, empty when the rating is at
        /// or below index + 0.25, and half otherwise. For example, a rating of 3.6 on the fourth
        /// star (index 3) gives a half star, because 3.6 is below 3.75 and above 3.25. A rating of
        /// 4.8 on the fifth star (index 4) gives a full star.
        /// </summary>
        private string CalculateStar(double rating, double checkAmount)
        {
            // The bounds are inclusive on both sides. A rating exactly 0.75 above the index is
            // full, and one exactly 0.25 above it is empty.
            if (rating >= (checkAmount + 0.75))
            {
                // Both star rows share these three image names.
                return "redstarfull";
            }
            else
                if (rating <= (checkAmount + 0.25))
            {
                // A rating of 0, or any negative value, makes every star empty.
                return "emptystarfull";
            }

            // Reached only when the rating lies strictly between index + 0.25 and index + 0.75.
            // For example, 1.5 on star two (index 1) gives a half star.
            return "redstarhalf";
        }
    }
}
