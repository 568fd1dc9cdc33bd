/*
 * Two static mappers from server DTOs to view models. The profile mapper copies account and
 * profile fields into a UserProfileViewModelSuper and projects the profile's lists into child view
 * models. The restaurant mapper copies a record's scalar fields into a RestaurantViewModel,
 * deriving a numeric phone and a distance label. Both read nested objects with null-conditional
 * access, so a missing nested object leaves the matching property null, false or zero rather than
 * throwing.
 */
using System.Linq;
using QuaraTo.Dtos;

namespace QuaraTo
{
    /// <summary>
    /// Turns DTOs into the view models the pages bind to.
    /// </summary>
    public static class DtoToModelConverter
    {
        /// <summary>
        /// A profile as a view model: account, names, e-mail, points, allergies, rewards, the users
        /// followed and the reviews flagged. A missing profile (a failed call) gives an empty model,
        /// so callers reading its lists find none.
        /// </summary>
        public static UserProfileViewModelSuper ConvertToUserProfileViewModel(ProfileDto dto)
        {
            // The model is created before the check, so a null dto, a null data or a null profile
            // all return the same blank model.
            var model = new UserProfileViewModelSuper();
            var profile = dto?.data?.profile;
            if (profile == null)
            {
                return model;
            }

            // The account is optional: without it the username stays null while the profile fields
            // are still copied.
            model.Username = dto.data.account?.username;
            model.FirstName = profile.firstName;
            model.LastName = profile.lastName;
            model.EmailAddress = profile.email?.address;
            // A missing e-mail block reads as not opted in.
            model.EmailReviewsRemiderOptIn = profile.email?.optIn ?? false;
            model.EmailReviewsRemiderFrequency = profile.email?.frequency;
            model.ZipCode = profile.address?.zip;
            model.Avatar = profile.avatar;
            model.AvatarOption = profile.avatarOption;
            model.AvatarContentType = profile.avatarContentType;
            model.Points = profile.points;
            model.HelpfulCount = profile.helpfulCount;
            // Each allergy name becomes a tile already marked selected. A missing list stays null
            // rather than becoming empty.
            model.AllergensList = profile.allergies?.Select(a => new AllergenDetailViewModel { AllergenName = a, IsSelected = true }).ToList();
            model.RewardsList = profile.rewards?.Select(r => new RewardsViewModel { Name = r.name, Points = r.points }).ToList();
            // Followed users carry only a username; every other field of each child profile keeps
            // its default.
            model.FavoriteUsersList = profile.following?.Select(u => new UserProfileViewModelSuper { Username = u }).ToList();
            model.FlaggedReviews = profile.flaggedReviews?.Select(f => new FlaggedReviewsListViewModel { ReviewerThatWasFlagged = f.reviewer, RestaurantIdThatWasFlagged = f.restaurantId, DateOfReview = f.date }).ToList();
            return model;
        }

        /// <summary>
        /// A restaurant record's plain fields as a RestaurantViewModel; the callers add its lists
        /// (CommonRestaurantBindings) and run Setup. A null record gives null.
        /// </summary>
        public static RestaurantViewModel ConvertToRestaurant(RestaurantInfoDetails dto)
        {
            if (dto == null)
            {
                return null;
            }

            // Every non-digit is stripped before parsing, so "(555) 010-2030" gives 5550102030. An
            // empty digit string, or one too long for a long, makes TryParse fail and leaves 0.
            long phoneDigits;
            long.TryParse(new string((dto.phone ?? "").Where(char.IsDigit).ToArray()), out phoneDigits);

            // A missing address gives coordinates of 0, and a missing sirved block gives a score
            // of 0. DistanceToDisplay is empty for a distance of 0 or less and otherwise has two
            // decimals, so 3.456 gives "3.46 miles".
            return new RestaurantViewModel
            {
                Id = dto._id,
                Description = dto.description,
                LogoUrl = dto.logoUrl,
                Phone = dto.phone,
                PhoneToDisplay = phoneDigits,
                Website = dto.website,
                AddressLine1 = dto.address?.line1,
                AddressCity = dto.address?.city,
                AddressState = dto.address?.state,
                AddressPostalCode = dto.address?.zip,
                AddressLatitude = dto.address?.latitude ?? 0,
                AddressLongitude = dto.address?.longitude ?? 0,
                IsPreferredPartner = dto.isPreferredPartner,
                IsChain = dto.isChain,
                ChainRating = dto.chainRating,
                OverallRating = dto.overallRating,
                ReviewCount = dto.reviewCount,
                Distance = dto.distance,
                DistanceToDisplay = dto.distance > 0 ? string.Format("{0:F2} miles", dto.distance) : "",
                SortScore = dto.sortScore,
                AllergyCommitmentMessage = dto.allergyCommitmentMessage,
                InteractiveAllergenMenu = dto.interactiveAllergenMenu,
                TakeOutMessage = dto.takeOutMessage,
                PromoText = dto.promo?.title,
                PromoMessageText = dto.promo?.note,
                FacebookUrl = dto.facebookUrl,
                TwitterUrl = dto.twitterUrl,
                InstagramUrl = dto.instagramUrl,
                GiftCardUrl = dto.giftCardUrl,
                GlutenFreeMenuUrl = dto.glutenFreeMenuUrl,
                KidsMenuUrl = dto.kidsMenuUrl,
                NutritionInfoUrl = dto.nutritionInfoUrl,
                RecipesUrl = dto.recipesUrl,
                SinglePlatformLocationId = dto.singlePlatform?.locationId,
                SirvedId = dto.sirved?.sirved_id,
                SirvedScore = dto.sirved?.score ?? 0
            };
        }
    }
}
