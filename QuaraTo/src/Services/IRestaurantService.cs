/*
 * Disposable restaurant data service covering search, detail lookup, geocoding through Google and
 * rating submission, all of them cancellable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using QuaraTo.Dtos;

namespace QuaraTo.Services
{
    public interface IRestaurantService : IDisposable
    {      
        /// <summary>
        /// Every search filter is passed as a string, and only skip and take are ints, for paging.
        /// Coordinates also arrive as text, in inLat and inLong.
        /// </summary>
        Task<JObject> GetRestaurantsEnhancedAsync(string distance, string zipOrCity, string description, string allergyNames, string priceRange, string disneyLocationIds, string location, string inLat, string inLong, int skip, int take, string sortType, CancellationToken cancellationToken);
        Task<RestaurantViewModel> GetRestaurantById(string id, CancellationToken cancellationToken);
        Task<RestaurantViewModel> GetRestaurantByIdEnhancedAsync(string id, CancellationToken cancellationToken);
        Task<GoogleLocation> QueryGoogleAPI(string SearchLocation, CancellationToken cancellationToken);
        Task<JObject> SendRestaurantRating(string bearer_access_token, string restaurantId, ReviewToSendDto answers, CancellationToken cancellationToken);
    }
}
