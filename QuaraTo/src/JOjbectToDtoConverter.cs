using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using QuaraTo.Dtos;

namespace QuaraTo
{
    /// <summary>
    /// Turns the services' JSON answers into DTOs. A service answers null when its call failed;
    /// then each converter gives what lets its callers' own checks see the failure.
    /// </summary>
    public static class JOjbectToDtoConverter
    {
        /// <summary>
        /// A sign-in answer. A failed call gives an AccountDto with no data and no messages, so the
        /// callers take their "not signed in" branch.
        /// </summary>
        public static AccountDto ConvertToAccount(JObject json)
        {
            return json?.ToObject<AccountDto>() ?? new AccountDto { messages = new List<MessagesDetailsDto>() };
        }

        /// <summary>
        /// The allergy list; null for a failed call, so the cache stays empty and is asked again.
        /// </summary>
        public static AllergenDto ConvertToAllergens(JObject json)
        {
            return json?.ToObject<AllergenDto>();
        }

        /// <summary>
        /// A profile; null for a failed call.
        /// </summary>
        public static ProfileDto ConvertToProfile(JObject json)
        {
            return json?.ToObject<ProfileDto>();
        }

        /// <summary>
        /// The badge list; null for a failed call.
        /// </summary>
        public static BadgesDataDto ConvertToBadgesData(JObject json)
        {
            return json?.ToObject<BadgesDataDto>();
        }

        /// <summary>
        /// One restaurant; null for a failed call.
        /// </summary>
        public static RestaurantSingleDto ConvertToSingleRestaurant(JObject json)
        {
            return json?.ToObject<RestaurantSingleDto>();
        }

        /// <summary>
        /// The reward definitions; null for a failed call.
        /// </summary>
        public static RewardsDataDto ConvertToRewardsData(JObject json)
        {
            return json?.ToObject<RewardsDataDto>();
        }
    }
}
