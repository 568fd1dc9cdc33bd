using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuaraTo
{
    public class BadgeService : IBadgeService
    {
        public async Task<JObject> GetAllBadgesAsync()
        {
            var cancellationToken = new System.Threading.CancellationToken();

            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                using (var client = new System.Net.Http.HttpClient(handler))
                {
                    var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/badges/list";

                    try
                    {
                        using (var response = await client.GetAsync(apiCall, cancellationToken).ConfigureAwait(false))
                        {
                            return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        }
                    }
                    catch (OperationCanceledException ocEx)
                    {
                    }
                    catch (Exception ex)
                    {
                        // ignore as we may not have any respones at all
                        Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks the name up in badges/list. Returns {"data": badge} for the badge of that name, or
        /// null when the list could not be loaded or holds no such badge.
        /// </summary>
        public async Task<JObject> GetBadgeByNameAsync(string name)
        {
            var allBadges = await GetAllBadgesAsync().ConfigureAwait(false);
            var badge = (allBadges?["data"] as JArray)?.FirstOrDefault(x => (string)x["name"] == name);

            return badge == null ? null : new JObject { ["data"] = badge.DeepClone() };
        }
    }
}
