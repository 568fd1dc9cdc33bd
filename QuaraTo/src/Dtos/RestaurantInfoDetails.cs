using System.Collections.Generic;

namespace QuaraTo.Dtos
{
    /// <summary>
    /// A restaurant record as the server sends it (`restaurant?id=` and each entry of
    /// `restaurant/query`). DtoToModelConverter.ConvertToRestaurant reads the plain fields and
    /// CommonRestaurantBindings the lists.
    /// </summary>
    public class RestaurantInfoDetails
    {
        public string _id { get; set; }
        /// <summary>
        /// The restaurant's name as shown (RestaurantViewModel.Description).
        /// </summary>
        public string description { get; set; }
        public string logoUrl { get; set; }
        public string phone { get; set; }
        public string website { get; set; }
        public AddressDto address { get; set; }
        public bool isPreferredPartner { get; set; }
        public bool isChain { get; set; }
        public double chainRating { get; set; }
        public double overallRating { get; set; }
        public int reviewCount { get; set; }
        /// <summary>
        /// Miles from the searched place; 0 when the server gives none.
        /// </summary>
        public double distance { get; set; }
        public double sortScore { get; set; }
        public string allergyCommitmentMessage { get; set; }
        public string interactiveAllergenMenu { get; set; }
        public string takeOutMessage { get; set; }
        public PromoDto promo { get; set; }
        public string facebookUrl { get; set; }
        public string twitterUrl { get; set; }
        public string instagramUrl { get; set; }
        public string giftCardUrl { get; set; }
        public string glutenFreeMenuUrl { get; set; }
        public string kidsMenuUrl { get; set; }
        public string nutritionInfoUrl { get; set; }
        public string recipesUrl { get; set; }
        public SinglePlatformDto singlePlatform { get; set; }
        public SirvedDto sirved { get; set; }
        public List<AllergyFriendlyForDto> allergyFriendlyFor { get; set; }
        public List<ReviewDto> reviews { get; set; }
        public OpenTableDto openTable { get; set; }
        public List<RestaurantLinksDto> links { get; set; }
        public List<SocialLinksDto> socialLinks { get; set; }
        public List<string> badges { get; set; }
    }

    /// <summary>
    /// An entry of the `restaurant/query` list: the same record as a single restaurant.
    /// </summary>
    public class RestaurantInfo : RestaurantInfoDetails
    {
    }

    /// <summary>
    /// A postal address: a restaurant's (with its position) or a profile's.
    /// </summary>
    public class AddressDto
    {
        public string line1 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
    }

    /// <summary>
    /// The restaurant's address as OpenTable keeps it.
    /// </summary>
    public class OpenTableAddressDto
    {
        public string line1 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
    }

    /// <summary>
    /// OpenTable's data for a restaurant: where to reserve a table.
    /// </summary>
    public class OpenTableDataDto
    {
        public string reservation_url { get; set; }
    }
}
