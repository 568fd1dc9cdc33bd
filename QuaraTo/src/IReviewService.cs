/*
 * Disposable service for review actions; each call is authenticated by a bearer token and returns
 * raw JSON.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace QuaraTo
{
    public interface IReviewService : IDisposable
    {
        /// <summary>
        /// A review is identified by restaurant id, reviewer and review date together. Props and
        /// flags each come as an add-and-remove pair that uses the same key.
        /// </summary>
        Task<JObject> PostGivePropsAsync(string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken);
        Task<JObject> PostRemovePropsAsync(string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken);
        Task<JObject> PostFlagAsync(string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken);
        Task<JObject> PostUnFlagAsync(string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken);
    }
}
