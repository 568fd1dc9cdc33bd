/*
 * Calls the recognition endpoints of the QuaraTo web API and follows the same pattern as the
 * profile calls: a new handler and client for each request, the reply parsed as a JObject, and
 * null on cancellation or on any error. Errors other than cancellation are reported to Google
 * Analytics and App Center Crashes.
 */
using Microsoft.AppCenter.Crashes;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.GoogleAnalytics;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QuaraTo
{
    public class RecognitionService : IRecognitionService
    {
        /// <summary>
        /// Reads the reward list without a token, so it sends no Authorization header.
        /// </summary>
        public async Task<JObject> GetRewardsAsync(CancellationToken cancellationToken)
        {
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                var uri = QuaraToApp.ApiBaseUrl + "/api/v1/recognition/rewards";

                try
                {
                    using (var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false))
                    {
                        // The status code is not checked, so any reply that parses as a JSON
                        // object is returned.
                        var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return JObject.Parse(result);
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

        public async Task<JObject> PostShareAsync(string bearer_access_token, string urlThatWasSharedByUser, CancellationToken cancellationToken)
        {
            // The using statements dispose the client and then the handler when the block ends,
            // including on the early return below.
            using (var handler = new NativeMessageHandler())
            using (var client = new HttpClient(handler))
            {
                // A null or empty URL returns null before any request is sent, and nothing is
                // reported.
                if (string.IsNullOrEmpty(urlThatWasSharedByUser))
                    return null;

                var uri = QuaraToApp.ApiBaseUrl + "/api/v1/recognition/share";

                StringContent content = new StringContent(JToken.FromObject(new { Item = urlThatWasSharedByUser }).ToString(), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);

                try
                {
                    // A cancelled request ends up in the first catch and gives null without being
                    // reported.
                    using (var response = await client.PostAsync(uri, content, cancellationToken).ConfigureAwait(false))
                    {
                        var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return JObject.Parse(result);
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
    }
}
