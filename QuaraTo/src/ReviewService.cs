using Microsoft.AppCenter.Crashes;
using ModernHttpClient;
using Newtonsoft.Json.Linq;
using Plugin.GoogleAnalytics;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace QuaraTo
{
    /// <summary>
    /// Calls the review-mark endpoints: POST review/giveprops, review/removeprops, review/flag and
    /// review/unflag, each with ?restaurantid=&amp;reviewer=&amp;date= (the review's date, round-trip
    /// format) and the bearer token. Each returns the parsed reply ({"data": review}), or null when the
    /// server refuses the call, or it is cancelled or fails.
    /// </summary>
    public class ReviewService : IReviewService
    {
        /// <summary>
        /// Marks the review helpful for the signed-in user.
        /// </summary>
        public Task<JObject> PostGivePropsAsync(string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken)
        {
            return PostReviewMarkAsync("giveprops", bearer_access_token, restaurantid, reviewer, reviewDate, cancellationToken);
        }

        /// <summary>
        /// Removes the signed-in user's helpful mark from the review.
        /// </summary>
        public Task<JObject> PostRemovePropsAsync(string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken)
        {
            return PostReviewMarkAsync("removeprops", bearer_access_token, restaurantid, reviewer, reviewDate, cancellationToken);
        }

        /// <summary>
        /// Reports the review; the server adds it to the user's flaggedReviews.
        /// </summary>
        public Task<JObject> PostFlagAsync(string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken)
        {
            return PostReviewMarkAsync("flag", bearer_access_token, restaurantid, reviewer, reviewDate, cancellationToken);
        }

        /// <summary>
        /// Withdraws the user's report of the review.
        /// </summary>
        public Task<JObject> PostUnFlagAsync(string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken)
        {
            return PostReviewMarkAsync("unflag", bearer_access_token, restaurantid, reviewer, reviewDate, cancellationToken);
        }

        async Task<JObject> PostReviewMarkAsync(string action, string bearer_access_token, string restaurantid, string reviewer, DateTime reviewDate, CancellationToken cancellationToken)
        {
            using (var handler = new NativeMessageHandler())
            using (var client = new HttpClient(handler))
            {
                var url = QuaraToApp.ApiBaseUrl + $"/api/v1/review/{action}";
                var uri = $"{url}?restaurantid={Uri.EscapeDataString(restaurantid ?? "")}&reviewer={Uri.EscapeDataString(reviewer ?? "")}&date={Uri.EscapeDataString(reviewDate.ToString("o", CultureInfo.InvariantCulture))}";

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);

                try
                {
                    using (var response = await client.PostAsync(uri, new StringContent(""), cancellationToken).ConfigureAwait(false))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            return JObject.Parse(result);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    GoogleAnalytics.Current.Tracker.SendException(e.ToString());
                    Crashes.TrackError(e);
                }
            }

            return null;
        }

        /// <summary>
        /// Holds no resources, since every call disposes its own client and handler.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
