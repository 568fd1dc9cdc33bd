/*
 * Profile operations that return raw JSON and can each be cancelled. Reading takes a token and a
 * profile id, and every update takes a bearer access token.
 */
using QuaraTo.Dto;
using QuaraTo.Dtos;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuaraTo
{
    public interface IProfileService
    {
        Task<JObject> GetProfileAsync(string token, string id, CancellationToken cancellationToken);
        Task<JObject> PostProfileAsync(string bearer_access_token, ProfileDetailDto body, CancellationToken cancellationToken);
        Task<JObject> PostAddFavoriteRestaurantAsync(string bearer_access_token, string id, CancellationToken cancellationToken);
        Task<JObject> PostRemoveFavoriteRestaurantAsync(string bearer_access_token, string id, CancellationToken cancellationToken);
        /// <summary>
        /// Sends only the allergy list, instead of the whole ProfileDetailDto that PostProfileAsync
        /// posts.
        /// </summary>
        Task<JObject> PostProfileAllergiesOnlyAsync(string bearer_access_token, AllergenProflleDto allergyUpdate, CancellationToken cancellationToken);
        /// <summary>
        /// Follow and unfollow target a username, while the favorite methods take a restaurant id.
        /// </summary>
        Task<JObject> PostFollowAsync(string bearer_access_token, string username, CancellationToken cancellationToken);
        Task<JObject> PostUnfollowAsync(string bearer_access_token, string username, CancellationToken cancellationToken);
    }
}
