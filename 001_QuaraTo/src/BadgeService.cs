using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace QuaraTo
{
    public class BadgeService : IBadgeService
    {
        public async Task<JObject> GetAllBadgesAsync()
        {
            var cancellationTokenSource = new System.Threading.CancellationToken();

            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                using (var client = new System.Net.Http.HttpClient(handler))
                {
                    var apiCall = string.Format("https://{0}.quarato.example", QuaraToApp.UrlApiSubDomain) + "/api/v1/badges/list";

                    try
                    {
                        using (var response = await client.GetAsync(apiCall, cancellationTokenSource).ConfigureAwait(false))
                        {
                            var result = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            return result;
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
    }
}
