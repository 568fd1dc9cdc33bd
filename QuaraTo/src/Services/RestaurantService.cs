/*
 * Talks to the app's REST API for restaurant lists, single restaurants and review submission, and
 * to the Google geocoding service to turn a search string into coordinates. Each method builds its
 * own NativeMessageHandler and HttpClient and disposes both before returning, so no connection
 * state is kept between calls. Requests that are cancelled or throw end quietly: the API methods
 * return null, and QueryGoogleAPI returns a location of (0, 0). Exceptions other than cancellation
 * are sent to Google Analytics and App Center Crashes before that fallback.
 */
using System;
using QuaraTo.Dtos;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaraTo.Resx;
using Plugin.GoogleAnalytics;
using System.Net.NetworkInformation;
using Xamarin.Forms;
using ModernHttpClient;

namespace QuaraTo.Services
{
    public class RestaurantService : IRestaurantService, IDisposable
    {
        public EventHandler<MessageErrorEventArgs> MissingSearchLocation { get; set; }

        /// <summary>
        /// Builds the query URL from whichever filters are present and returns the parsed JSON
        /// body. The body is parsed whatever the status code, and a body that is not JSON throws
        /// into the general catch, which ends in null.
        /// </summary>
        public async Task<JObject> GetRestaurantsEnhancedAsync(string distance, string zipOrCity, string description, string allergyNames, string priceRange, string disneyLocationIds, string location, string inLat, string inLong, int Skip, int Take, string sortType, CancellationToken cancellationToken)
        {
            using (var handler = new NativeMessageHandler())
            {
                // must be declared _outside_ the HttpClient that it is passed to
                String requestUrl = String.Empty;

                using (var client = new HttpClient(handler))
                {
                    string url = QuaraToApp.ApiBaseUrl + "/api/v1/restaurant/query";

                    string skipAndTake = String.Format("&skip={0}&take={1}", Skip, Take);

                    // check for allergyNames
                    string allergyNamesToAdd = string.Empty;
                    // A null or empty allergyNames adds nothing; otherwise the value goes in as
                    // given.
                    if (allergyNames != null && allergyNames.Length > 0)
                    {
                        allergyNamesToAdd = string.Format("&allergynames={0}", allergyNames);
                    }

                    // check for distance
                    if(!String.IsNullOrEmpty(distance))
                    {
                        // Example: "5 miles" becomes "5"; a null or empty distance falls back to
                        // 20.
                        distance = distance.Replace(" miles", "");
                    }
                    else
                    {
                        distance = "20";
                    }

                    //check for a sortType
                    if(!String.IsNullOrEmpty(sortType))
                    {
                        // sortType becomes its own query fragment here; if it is null or empty it
                        // stays that way and String.Format below inserts nothing for it.
                        sortType = "&sort=" + sortType;
                    }

                    // There are two request shapes. With zipOrCity the search is by zip or city,
                    // optionally with coordinates; without it, both inLat and inLong are required.
                    // The caller's location string is used as given only in the first branch, and
                    // only when the coordinates are missing.
                    if (zipOrCity != null && zipOrCity.Length > 0)
                    {
                        if (description != null && description.Length > 0)
                        {
                            description = "&description=" + description;
                        }

                        if(inLat!=null && inLat.Length > 0 && inLong != null && inLong.Length > 0)
                        {
                            location = "&location=" + inLat + "," + inLong;
                        }

                        // Null arguments format as empty text. Example: distance "5 miles",
                        // zipOrCity "32830", allergyNames "Peanut", skip 0, take 20 and every
                        // other filter null give
                        // .../api/v1/restaurant/query?distance=5&ziporcity=32830&allergynames=Peanut&skip=0&take=20.
                        requestUrl = String.Format("{0}?distance={1}&ziporcity={2}{3}{4}{5}{6}{7}", url, distance, zipOrCity, description, location, allergyNamesToAdd, skipAndTake, sortType);

                    }
                    else //Lets search based on Lat and Long
                    {

                        // With neither zipOrCity nor both coordinates, requestUrl stays empty.
                        // GetAsync then throws for the missing address, the general catch logs it,
                        // and the method returns null.
                        if (inLat != null && inLat.Length > 0 && inLong != null && inLong.Length > 0)
                        {
                            location = "location=" + inLat + "," + inLong;

                            if (description != null && description.Length > 0)
                            {
                                description = "&description=" + description;
                            }

                            // Here location carries no leading ampersand because the format string
                            // supplies it.
                            requestUrl = String.Format("{0}?distance={1}&{2}{3}{4}{5}{6}", url, distance, location, description, allergyNamesToAdd, skipAndTake, sortType);
                        } 
                    }


                    try
                    {
                        // Cancellation through cancellationToken is swallowed without logging and
                        // falls through to the null return.
                        using (HttpResponseMessage response = await client.GetAsync(requestUrl, cancellationToken).ConfigureAwait(false))
                        {
                            return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches one restaurant by id and converts the payload into a RestaurantViewModel with
        /// its allergens, reviews, table booking, links and badges filled in. Any failure in the
        /// request or the conversion, including a payload without data, is caught and yields null.
        /// </summary>
        public async Task<RestaurantViewModel> GetRestaurantById(String id, CancellationToken cancellationToken)
        {
            using (var handler = new NativeMessageHandler() { UseProxy = QuaraToApp.UseProxy })
            {
                // must be declared _outside_ the HttpClient that it is passed to
                String requestUrl = String.Empty;

                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        string url = QuaraToApp.ApiBaseUrl + "/api/v1/restaurant";
                        requestUrl = String.Format("{0}?id={1}", url, id);

                        using (HttpResponseMessage response = await client.GetAsync(requestUrl, cancellationToken).ConfigureAwait(false))
                        {
                            var payLoad = JOjbectToDtoConverter.ConvertToSingleRestaurant(JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)));

                            RestaurantViewModel restaurant = DtoToModelConverter.ConvertToRestaurant(payLoad.data);

                            // Every collection is built from payLoad.data; the plain and advanced
                            // link lists both come from the same links and preferred-partner flag.
                            restaurant.AllergenForRestaurant = CommonRestaurantBindings.ConvertToAllergyFriendlyForViewModel(payLoad.data.allergyFriendlyFor);
                            restaurant.Reviews = CommonRestaurantBindings.ConvertToReviewsViewModel(payLoad.data.reviews, payLoad.data._id);
                            restaurant.OpenTable = CommonRestaurantBindings.ConvertToOpenTableViewModel(payLoad.data.openTable);
                            restaurant.Links = CommonRestaurantBindings.ConvertToRestaurantLinksViewModel(payLoad.data.links, payLoad.data.isPreferredPartner);
                            restaurant.AdvancedLinks = CommonRestaurantBindings.ConvertToAdvancedLinksViewModel(payLoad.data.links, payLoad.data.isPreferredPartner);
                            restaurant.SocialLinks = CommonRestaurantBindings.ConvertToSocialLinksViewModel(payLoad.data.socialLinks);
                            // BadgeLinks keeps the restaurant's own badges from the payload, while
                            // Badges below is built from the app-wide QuaraToApp.QuaraToBadgesAll
                            // list.
                            restaurant.BadgeLinks = payLoad.data.badges;

                            //get a list of badges to show user nice names like 'Frying Dedicated == 'Has a dedicated allergen safe fryer'
                            restaurant.Badges = CommonRestaurantBindings.ConvertToBadgesViewModel(QuaraToApp.QuaraToBadgesAll);

                            return restaurant;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Makes the same request and conversion as GetRestaurantById, then applies Setup,
        /// ProcessNormalReviewedListing and the favourite icon to the restaurant before returning
        /// it.
        /// </summary>
        public async Task<RestaurantViewModel> GetRestaurantByIdEnhancedAsync(string id, CancellationToken cancellationToken)
        {
            using (var handler = new NativeMessageHandler() { UseProxy = QuaraToApp.UseProxy })
            {
                // must be declared _outside_ the HttpClient that it is passed to
                String requestUrl = String.Empty;
               
                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        string url = QuaraToApp.ApiBaseUrl + "/api/v1/restaurant";
                        requestUrl = String.Format("{0}?id={1}", url, id);

                        using (HttpResponseMessage response = await client.GetAsync(requestUrl, cancellationToken).ConfigureAwait(false))
                        {
                            var payLoad = JOjbectToDtoConverter.ConvertToSingleRestaurant(JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)));

                            RestaurantViewModel restaurant = DtoToModelConverter.ConvertToRestaurant(payLoad.data);

                            restaurant.AllergenForRestaurant = CommonRestaurantBindings.ConvertToAllergyFriendlyForViewModel(payLoad.data.allergyFriendlyFor);
                            restaurant.Reviews = CommonRestaurantBindings.ConvertToReviewsViewModel(payLoad.data.reviews, payLoad.data._id);
                            restaurant.OpenTable = CommonRestaurantBindings.ConvertToOpenTableViewModel(payLoad.data.openTable);
                            restaurant.Links = CommonRestaurantBindings.ConvertToRestaurantLinksViewModel(payLoad.data.links, payLoad.data.isPreferredPartner);
                            restaurant.AdvancedLinks = CommonRestaurantBindings.ConvertToAdvancedLinksViewModel(payLoad.data.links, payLoad.data.isPreferredPartner);
                            restaurant.SocialLinks = CommonRestaurantBindings.ConvertToSocialLinksViewModel(payLoad.data.socialLinks);
                            restaurant.BadgeLinks = payLoad.data.badges;

                            //get a list of badges to show user nice names like 'Frying Dedicated == 'Has a dedicated allergen safe fryer'
                            restaurant.Badges = CommonRestaurantBindings.ConvertToBadgesViewModel(QuaraToApp.QuaraToBadgesAll);

                            // These run after every collection above is assigned, and
                            // FavoriteIconToDisplay receives the restaurant only after both have
                            // run.
                            restaurant.Setup();
                            restaurant.ProcessNormalReviewedListing();
                            restaurant.FavoriteImage = CommonRestaurantBindings.FavoriteIconToDisplay(restaurant, false);
                            
                            //now restaurant is ready for Swipe-out activity (deprecated) and
                            // RestaurantPage (both SingleRestaurantView, and RestaurantView) --- BindingContext.

                            return restaurant;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sends answers as JSON in a PUT to the review endpoint for restaurantId with a bearer
        /// token, and returns the parsed body only for a success status; any other status returns
        /// null without logging.
        /// </summary>
        public async Task<JObject> SendRestaurantRating(string bearer_access_token, string restaurantId, ReviewToSendDto answers, CancellationToken cancellationToken)
        {
            using (var handler = new NativeMessageHandler() { UseProxy = QuaraToApp.UseProxy })
            {
                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        string url = QuaraToApp.ApiBaseUrl + "/api/v1/review";

                        string requestUrl = String.Format("{0}?restaurantid={1}", url, restaurantId);

                        // Null members and members equal to their type's default are left out, so
                        // a rating of 0 or a false flag is not sent at all.
                        var json = JsonConvert.SerializeObject(answers, Formatting.Indented,
                                new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    DefaultValueHandling = DefaultValueHandling.Ignore
                                });

                        client.DefaultRequestHeaders.ExpectContinue = false; // needed for Cloudflare
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                        // These headers go on this call's own client, which is disposed at the
                        // end, so they never reach another request.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer_access_token);
                        using (HttpResponseMessage response = await client.PutAsync(requestUrl, httpContent, cancellationToken).ConfigureAwait(false))
                        {

                            if (response.IsSuccessStatusCode)
                            {
                                return JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            }
                        }

                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Nothing to release: every handler and client is created and disposed inside the method
        /// that uses it.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// No results, a first result typed as a country, cancellation and errors all come back as
        /// (0, 0); otherwise the first result's latitude and longitude are returned.
        /// </summary>
        public async Task<GoogleLocation> QueryGoogleAPI(string SearchLocation, CancellationToken cancellationToken)
        {
            // Matches five digits, optionally followed by a dash or space and four more: "32830"
            // and "32830-1234" match, and "Orlando" does not.
            string UsZipCodeRegExp = @"^\d{5}(?:[-\s]\d{4})?$";

            // must be declared _outside_ the HttpClient that it is passed to
            using (var handler = new NativeMessageHandler() { UseProxy = QuaraToApp.UseProxy})
            {
                string requestUrl = String.Empty;

                //Hit Google API
                using (var client = new HttpClient(handler))
                {
                    try
                    {
                        //for Google Search SearchLocation turn exact search off
                        //   https://developers.google.com/maps/documentation/geocoding/intro#ComponentFiltering
                        // The result is biased so that results within the viewport are preferred.
                        // The result is restricted so that only results within the viewport are returned.
                        requestUrl = string.Format(QuaraToApp.GeocodeBaseUrl + "/maps/api/geocode/json?address="
                            + Uri.EscapeDataString(SearchLocation) + ConstValues.GOOGLE_API_URL_2);

                        //for Google Search ZipCode turn exact search on
                        //   https://developers.google.com/maps/documentation/geocoding/intro#required-parameters
                        //The REGION_CODE is specified as a ccTLD ("top-level domain") two-character value. Most ccTLD codes are identical 
                        // to ISO 3166-1 codes, with some notable exceptions.
                        if (!Regex.Match(SearchLocation, UsZipCodeRegExp).Success)
                        {
                            // Only zip codes keep the ",us" suffix from the first URL; any other
                            // text is sent as typed, escaped for the query.
                            requestUrl = string.Format(QuaraToApp.GeocodeBaseUrl + "/maps/api/geocode/json?address="
                                + Uri.EscapeDataString(SearchLocation) + "&" + ConstValues.GOOGLE_API_URL_3);
                        }

                        using (HttpResponseMessage response = await client.GetAsync(requestUrl, cancellationToken).ConfigureAwait(false))
                        {
                            // The body is parsed whatever the status code.
                            JObject json = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                            // Both start at 0, so every early return below reports (0, 0).
                            double latitude = 0;
                            double longitude = 0;

                            //If no results
                            if (json["results"] == null || !json["results"].HasValues)
                                return new GoogleLocation { latitude = latitude, longitude = longitude };

                            //Check for types filter if only country is match its inaccurate
                            //We want something as precise as possible therefore we cannot survive with
                            //locality this might return governmental entity or epic naming e.g. UNITED STATES ARMY FORT IRWIN
                            //So we make it that if it only country within types returned then its inaccurate
                            JToken types = json["results"][0]["types"];

                            //country hasn't support so we must relay on asking minimum 5 character when searching
                            // so Alaska or USA can't pass 
                            if (types == null || !types.HasValues)
                                return new GoogleLocation { latitude = latitude, longitude = longitude };

                            // Only the first type of the first result is checked, lower-cased
                            // before comparing. Example: a search whose first result is typed
                            // country returns (0, 0), while a city result returns its coordinates.
                            if (!((string)types[0]).ToLower().Equals("country"))
                            {
                                // A missing geometry, location, lat or lng throws here, and the
                                // general catch turns that into (0, 0).
                                latitude = (double)json["results"][0]["geometry"]["location"]["lat"];
                                longitude = (double)json["results"][0]["geometry"]["location"]["lng"];
                            }

                            return new GoogleLocation { latitude = latitude, longitude = longitude };
                        }

                    }
                    catch (OperationCanceledException)
                    {
                        //10/17/18 principle is to return default values never ever return NULL.
                        return new GoogleLocation { latitude = 0, longitude = 0 };
                    }
                    catch (Exception ex)
                    {
                        //10/17/18 principle is to return default values never ever return NULL.
                        GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        return new GoogleLocation { latitude = 0, longitude = 0 };
                    }
                }
            }
        }
    }
}
