/*
 * Implements IRestaurantService without any network access; the restaurant list query and the
 * rating submission both complete with a null JObject.
 */
using System;
using QuaraTo.Dtos;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaraTo.Services
{
    public class MockRestaurantService : IRestaurantService, IDisposable
    {
        /// <summary>
        /// Marked async with no await, so the call finishes at once with a completed task whose
        /// result is null, the same result RestaurantService gives for a cancelled or failed query.
        /// </summary>
        public async Task<JObject> GetRestaurantsEnhancedAsync(string distance, string zipOrCity, string description, string allergyNames, string priceRange, string disneyLocationIds, string location, string inLat, string inLong, int skip, int take, string sortType, CancellationToken cancellationToken)
        {
            return null;
        }

        public Task<RestaurantViewModel> GetRestaurantById(string id, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<RestaurantViewModel> GetRestaurantByIdEnhancedAsync(string id, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<GoogleLocation> QueryGoogleAPI(string SearchLocation, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same as above for ratings: null is also what RestaurantService returns for a non-success
        /// status or a failed request.
        /// </summary>
        public async Task<JObject> SendRestaurantRating(string bearer_access_token, string restaurantId, ReviewToSendDto answers, CancellationToken cancellationToken)
        {
            return null;
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
