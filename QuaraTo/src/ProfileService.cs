/*
 * Wraps the profile endpoints of the QuaraTo web API, with one call per operation and every call
 * returning the JSON reply as a JObject or null. Each method builds its own NativeMessageHandler
 * and HttpClient, adds a bearer token where needed, sends one GET or POST, and disposes both
 * before returning, so no connection state is shared between calls. A cancelled call returns null
 * quietly. Any other exception is reported to Google Analytics and App Center Crashes and also
 * gives null. Callers therefore cannot tell cancellation, network failure or an unparsable reply
 * apart.
 */
using QuaraTo.Dto;
using QuaraTo.Dtos;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.GoogleAnalytics;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QuaraTo
{
    /// <summary>
    /// Holds no fields; each request owns and disposes its own handler and client, which is why
    /// Dispose below has nothing to release.
    /// </summary>
    public class ProfileService : IProfileService, IDisposable
    {
        /// <summary>
        /// Fetches one profile: with a non-empty id the profile is looked up by query string and no
        /// token is sent, and with no id the bearer token alone picks the profile.
        /// </summary>
        public async Task<JObject> GetProfileAsync(string token, string id, CancellationToken cancellationToken)
        {
            // The using declaration keeps the handler alive until the method returns, which is
            // after the client that wraps it is disposed.
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                var query = string.Empty;
                if (!string.IsNullOrEmpty(id))
                {
                    // Escaped so an id such as "a b" becomes "?id=a%20b" and cannot break the
                    // query.
                    query = $"?id={Uri.EscapeDataString(id)}";
                } else
                {
                    // The token is attached only on this branch, so a lookup by id goes out
                    // without an Authorization header.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                var url = QuaraToApp.ApiBaseUrl + "/api/v1/profile";
                var uri = $"{url}{query}";

                try
                {
                    // An error status gives null, as any failed call does.
                    using (var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false))
                    {
                        // Only this method checks the status code; the other methods parse
                        // whatever body comes back.
                        if (!response.IsSuccessStatusCode)
                        {
                            return null;
                        }
                        var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // JObject.Parse throws on a body that is not a JSON object, and that error
                        // is reported and turned into null by the catch below.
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

        /// <summary>
        /// Posts only the allergy part of the profile to the same endpoint that PostProfileAsync
        /// uses.
        /// </summary>
        public async Task<JObject> PostProfileAllergiesOnlyAsync(string bearer_access_token, AllergenProflleDto allergyUpdate, CancellationToken cancellationToken)
        {
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                var uri = QuaraToApp.ApiBaseUrl + "/api/v1/profile";

                // Default Json.NET settings are used, so null properties are sent as explicit
                // nulls, unlike in PostProfileAsync.
                StringContent content = new StringContent(JsonConvert.SerializeObject(allergyUpdate), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);

                try
                {
                    using (var response = await client.PostAsync(uri, content, cancellationToken).ConfigureAwait(false))
                    {
                        // The body is read and parsed whatever the status code, so a JSON error
                        // reply from the server comes back as a normal JObject.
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

        /// <summary>
        /// Sends a full profile update, posting only the fields that are set.
        /// </summary>
        public async Task<JObject> PostProfileAsync(string bearer_access_token, ProfileDetailDto profileBody, CancellationToken cancellationToken)
        {
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                var uri = QuaraToApp.ApiBaseUrl + "/api/v1/profile";

                // Null and default values are left out, so a property set to 0, false or null is
                // not sent at all and cannot be written to the server through this call.
                StringContent content = new StringContent(JsonConvert.SerializeObject(profileBody, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore }), Encoding.UTF8, "application/json");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);
                
                try
                {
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

        /// <summary>
        /// Marks a restaurant as a favourite; all of the data travels in the query string.
        /// </summary>
        public async Task<JObject> PostAddFavoriteRestaurantAsync(string bearer_access_token, string id, CancellationToken cancellationToken)
        {
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                // An empty or null id returns null before any request is made, and nothing is
                // reported.
                if (string.IsNullOrEmpty(id))
                {
                    return null;
                }

                var url = QuaraToApp.ApiBaseUrl + "/api/v1/profile/addfavoriterestaurant";
                var uri = $"{url}?id={id}";

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);

                try
                {
                    // The POST carries an empty body, since the id already sits in the URI.
                    using (var response = await client.PostAsync(uri, new StringContent(""), cancellationToken).ConfigureAwait(false))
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

        /// <summary>
        /// Reverses PostAddFavoriteRestaurantAsync and uses the same empty-id check and the same
        /// empty POST body.
        /// </summary>
        public async Task<JObject> PostRemoveFavoriteRestaurantAsync(string bearer_access_token, string id, CancellationToken cancellationToken)
        {
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                if (string.IsNullOrEmpty(id))
                {
                    return null;
                }

                var url = QuaraToApp.ApiBaseUrl + "/api/v1/profile/removefavoriterestaurant";
                var uri = $"{url}?id={id}";

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);

                try
                {
                    using (var response = await client.PostAsync(uri, new StringContent(""), cancellationToken).ConfigureAwait(false))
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

        /// <summary>
        /// Follows a user by username on behalf of the token's owner.
        /// </summary>
        public async Task<JObject> PostFollowAsync(string bearer_access_token, string username, CancellationToken cancellationToken)
        {
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                if (string.IsNullOrEmpty(username))
                {
                    return null;
                }

                var url = QuaraToApp.ApiBaseUrl + "/api/v1/profile/follow";
                // The username is escaped, so "a&b" is sent as "a%26b" and cannot add extra query
                // parameters.
                var uri = $"{url}?username={Uri.EscapeDataString(username)}";

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);

                try
                {
                    using (var response = await client.PostAsync(uri, new StringContent(""), cancellationToken).ConfigureAwait(false))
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

        /// <summary>
        /// Reverses PostFollowAsync and uses the same escaping and the same empty-username check.
        /// </summary>
        public async Task<JObject> PostUnfollowAsync(string bearer_access_token, string username, CancellationToken cancellationToken)
        {
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                if (string.IsNullOrEmpty(username))
                {
                    return null;
                }

                var url = QuaraToApp.ApiBaseUrl + "/api/v1/profile/unfollow";
                var uri = $"{url}?username={Uri.EscapeDataString(username)}";

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);

                try
                {
                    using (var response = await client.PostAsync(uri, new StringContent(""), cancellationToken).ConfigureAwait(false))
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

        /// <summary>
        /// Gets avatar data. The token is always sent, and a username is added only when one is
        /// given; otherwise the endpoint's default applies.
        /// </summary>
        public async Task<JObject> GetAvatarAsync(
            string token, string username, CancellationToken cancellationToken)
        {
            using var handler = new NativeMessageHandler();

            using (var client = new HttpClient(handler))
            {
                var query = string.Empty;
                if (!string.IsNullOrEmpty(username))
                {
                    query = $"?username={Uri.EscapeDataString(username)}";
                }
                var url = QuaraToApp.ApiBaseUrl + "/api/v1/profile/avatar";
                var uri = $"{url}{query}";

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                try
                {
                    // The handler gets a new, empty cookie container before the request is sent,
                    // so no cookies go out with this call.
                    handler.CookieContainer = new CookieContainer();

                    using (var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false))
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

        /// <summary>
        /// Empty because every call disposes its own client and handler.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
