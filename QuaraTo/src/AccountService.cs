/*
 * Wraps the account endpoints of the server at QuaraToApp.ApiBaseUrl: password login, provider
 * loginWith, registration, password change and recovery. Each method builds its own native message
 * handler and HttpClient, sends one request and returns the reply body parsed as a JObject. Both
 * handler and client are disposed when the call ends, so no connection, cookie or header state
 * carries from one call to the next. Any exception thrown inside the try, cancellation included,
 * ends in null; other exceptions are first reported to Google Analytics and App Center. The login
 * calls parse the body whatever the status code, while the register, change-password and recover
 * calls return null on a non-success status.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using QuaraTo.Dtos;

namespace QuaraTo
{
    /// <summary>
    /// Keeps no state between calls; each method owns its own handler and client and disposes them
    /// before returning.
    /// </summary>
    public class AccountService : IAccountService, IDisposable
    {
        /// <summary>
        /// Returns the body whatever the status code, so a 401 whose body is a JSON object still
        /// yields that object. An empty or non-JSON body makes JObject.Parse throw, which is
        /// reported and becomes null.
        /// </summary>
        public async Task<JObject> LoginAsync(string username, string password, CancellationToken cancellationToken)
        {
            var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/account/login";

            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                using (var client = new HttpClient(handler))
                {
                    // The anonymous object's property names become the JSON keys, here "username"
                    // and "password", so renaming these parameters changes the request body.
                    var content = new StringContent(Newtonsoft.Json.Linq.JToken.FromObject(new { username, password }).ToString(), System.Text.Encoding.UTF8, "application/json");
                    try
                    {
                        // ConfigureAwait(false) lets the rest of the method resume off the
                        // caller's context, so callers that touch the UI must marshal back
                        // themselves.
                        using (var response = await client.PostAsync(apiCall, content, cancellationToken).ConfigureAwait(false))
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

            // Reached only through a catch: cancellation returns null silently, while other
            // failures are reported first.
            return null;
        }

        /// <summary>
        /// Sends the Apple sign-in details as query parameters of a GET. Only Secret and
        /// Token.Email pass through UrlEncode; every other value goes into the URL as given.
        /// </summary>
        public async Task<JObject> LoginWithAsync(AppleLoginModel login, CancellationToken cancellationToken)
        {
            var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/account/loginWith";

            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                // A fresh CookieContainer per call means any cookie the server sets is dropped
                // when the handler is disposed.
                handler.CookieContainer = new CookieContainer();

                using (var client = new HttpClient(handler))
                {
                    // Placeholder {2} appears twice, so login.Username fills both the token and
                    // the username parameters; AccessToken, RefreshToken and IDToken fill slots 4
                    // to 6.
                    var url = string.Format("{0}?provider={1}&token={2}&secret={3}&username={2}&access_token={4}&refresh_token={5}&id_token={6}&email={7}", apiCall, login.Provider, login.Username, System.Web.HttpUtility.UrlEncode(login.Secret), 
                        login.Token.AccessToken, login.Token.RefreshToken, login.Token.IDToken, System.Web.HttpUtility.UrlEncode(login.Token.Email));
                    // The url is built before this try, so a null login or login.Token throws
                    // NullReferenceException to the caller instead of ending in null.
                    try
                    {
                        using (var response = await client.GetAsync(url, cancellationToken).ConfigureAwait(false))
                        {
                            return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        }
                    }
                    catch (OperationCanceledException ocEx)
                    {
                        // ignore as we may not have any respones at all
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
        /// The provider, token and secret values are inserted into the query as given, with no URL
        /// encoding applied here.
        /// </summary>
        public async Task<JObject> LoginWithAsync(string provider, string token, string secret, CancellationToken cancellationToken)
        {
            var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/account/loginWith";

            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                handler.CookieContainer = new CookieContainer();

                using (var client = new HttpClient(handler))
                {
                    var url = string.Format("{0}?provider={1}&token={2}&secret={3}", apiCall, provider, token, secret);
                    try
                    {
                        using (var response = await client.GetAsync(url, cancellationToken).ConfigureAwait(false))
                        {
                            return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        }
                    }
                    catch (OperationCanceledException ocEx)
                    {
                        // ignore as we may not have any respones at all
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
        /// Makes no request. It returns a thread-pool task that blocks for about two seconds, and
        /// because cancellationToken is never passed on, the wait always runs in full.
        /// </summary>
        public Task LogoffAsync(CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // sleep for a specified period of time to simulate web service call
                Task.Delay(2000).Wait();
            });
        }

        /// <summary>
        /// Serializes the whole ProfileDetailDto as the body, so its property names become the JSON
        /// keys, and PUTs it to the same register endpoint that PutRegisterAsync uses.
        /// </summary>
        public async Task<JObject> PutRegisterAsyncNO(ProfileDetailDto newProfile, CancellationToken cancellationToken)
        {
            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                // UseProxy follows the app-wide QuaraToApp.UseProxy flag; methods that do not set
                // it keep the handler's default.
                handler.UseProxy = QuaraToApp.UseProxy;
                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/account/register";
                        var obj = Newtonsoft.Json.Linq.JToken.FromObject(newProfile);

                        // With Expect: 100-continue turned off, the body is sent along with the
                        // headers instead of after an interim reply from the server.
                        client.DefaultRequestHeaders.ExpectContinue = false;
                        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                        var content = new StringContent(obj.ToString(), System.Text.Encoding.UTF8, "application/json");
                        using (var response = await client.PutAsync(apiCall, content, cancellationToken).ConfigureAwait(false))
                        {
                            // A non-success status skips the parse and falls through to the final
                            // return null, so the error body is never read.
                            if (response.IsSuccessStatusCode)
                            {
                                return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            }
                        }
                    }
                    catch (OperationCanceledException ocEx)
                    {
                        // ignore as we may not have any respones at all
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
        /// Sends the same request as PutRegisterAsyncNO but builds the body from five fields, with
        /// keys taken from the parameter names, e.g.
        /// {"username":"a","password":"b","lastName":"c","firstName":"d","emailAddress":"e"}.
        /// </summary>
        public async Task<JObject> PutRegisterAsync(string username, string password, string firstName, string lastName, string emailAddress, CancellationToken cancellationToken)
        {
            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                handler.UseProxy = QuaraToApp.UseProxy;
                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/account/register";

                        var payload = Newtonsoft.Json.Linq.JToken.FromObject(new { username, password, lastName, firstName, emailAddress });

                        client.DefaultRequestHeaders.ExpectContinue = false;
                        client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                        var content = new StringContent(payload.ToString(), System.Text.Encoding.UTF8, "application/json");
                        using (var response = await client.PutAsync(apiCall, content, cancellationToken).ConfigureAwait(false))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            }
                        }
                    }
                    catch (OperationCanceledException ocEx)
                    {
                        // ignore as we may not have any respones at all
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
        /// Registers a provider account by PUT to registerWith, carrying the provider credentials
        /// and profile fields in the JSON body. Unlike the other register calls, it sets neither
        /// the proxy option nor an Accept header.
        /// </summary>
        public async Task<JObject> PutRegisterWithAsync(string provider, string token, string secret, string username, string firstName, string lastName, string emailAddress, CancellationToken cancellationToken)
        {
            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/account/registerWith";

                        var payload = Newtonsoft.Json.Linq.JToken.FromObject(new { provider, token, secret, username, lastName, firstName, emailAddress });

                        var content = new StringContent(payload.ToString(), System.Text.Encoding.UTF8, "application/json");
                        using (var response = await client.PutAsync(apiCall, content, cancellationToken).ConfigureAwait(false))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            }
                        }
                    }
                    catch (OperationCanceledException ocEx)
                    {
                        // ignore as we may not have any respones at all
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
        /// The bearer token is set only on this per-call client, so it does not carry over to any
        /// later request.
        /// </summary>
        public async Task<JObject> ChangePasswordAsync(string bearer_access_token, string oldpassword, string newpassword, CancellationToken cancellationToken)
        {
            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/account/changepassword";
                        var content = new StringContent(Newtonsoft.Json.Linq.JToken.FromObject(new { oldpassword, newpassword }).ToString(), System.Text.Encoding.UTF8, "application/json");
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", bearer_access_token);
                        using (var response = await client.PostAsync(apiCall, content, cancellationToken).ConfigureAwait(false))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            }
                        }
                    }
                    catch (OperationCanceledException ocEx)
                    {
                        // ignore as we may not have any respones at all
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
        /// Posts {"emailAddress": ...} and returns the parsed body on a success status. It returns
        /// null on any other status, and also when the body is not a JSON object.
        /// </summary>
        public async Task<JObject> RecoverAsync(string emailAddress, CancellationToken cancellationToken)
        {
            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                handler.UseProxy = QuaraToApp.UseProxy;
                handler.CookieContainer = new CookieContainer();
                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/account/recover";

                        var obj = Newtonsoft.Json.Linq.JToken.FromObject(new { emailAddress });
                        var content = new StringContent(obj.ToString(), System.Text.Encoding.UTF8, "application/json");
                        using (var response = await client.PostAsync(apiCall, content, cancellationToken).ConfigureAwait(false))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            }
                        }
                    }
                    catch (OperationCanceledException ocEx)
                    {
                        // ignore as we may not have any respones at all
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
        /// Nothing to release, since no method keeps a handler or client beyond its own call.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
