/*
 * Two interchangeable sources of the allergy list as a JSON object. AllergenService asks the
 * server under QuaraToApp.ApiBaseUrl. MockAllergenService builds ten fixed allergens in the same
 * data, _id, name and order shape. The live service returns null whenever the request or the
 * parsing throws, so callers must treat null as a failed call. Neither class keeps state between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace QuaraTo
{
    public class AllergenService : IAllergenService, IDisposable
    {
        public async Task<JObject> GetAllergensAsync(string filter = null)
        {
            // api/v1/allergy/list
            var cancellationToken = new System.Threading.CancellationToken();

            // A new native handler and client are built for each call and released when it ends.
            using (var handler = new ModernHttpClient.NativeMessageHandler())
            {
                using (var client = new System.Net.Http.HttpClient(handler))
                {
                    var apiCall = QuaraToApp.ApiBaseUrl + "/api/v1/allergy/list";

                    try
                    {
                        // A fresh, empty cookie container on every call means no cookies carry
                        // over between requests.
                        handler.CookieContainer = new System.Net.CookieContainer();
                        // GetAsync does not throw on an error status, so any body that is a JSON
                        // object is returned whatever the status. A body that is not a JSON object
                        // makes Parse throw, and the call ends in null.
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
                        // Both catch branches fall through to the final null. Cancellation is not
                        // reported, while every other exception goes to Google Analytics and App
                        // Center.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    }
                }
            }

            return null;
        }

        public void Dispose()
        {

        }

    }

    public class MockAllergenService : IAllergenService, IDisposable
    {
        public async Task<JObject> GetAllergensAsync(string filter = null)
        {
            // The numeric ids 101 to 110 become strings for _id, and DisplayOrder becomes order,
            // so readers see the same fields as in the server's answer.
            var list = new List<AllergenModel_Old>();

            list.Add(new AllergenModel_Old { Id = 101, AllergenName = "Peanut", AllergenImage = "peanuts", DisplayOrder = 1 });
            list.Add(new AllergenModel_Old { Id = 102, AllergenName = "Dairy", AllergenImage = "milk", DisplayOrder = 2 });
            list.Add(new AllergenModel_Old { Id = 103, AllergenName = "Wheat", AllergenImage = "wheat", DisplayOrder = 3 });
            list.Add(new AllergenModel_Old { Id = 104, AllergenName = "Fish", AllergenImage = "fish", DisplayOrder = 4 });
            list.Add(new AllergenModel_Old { Id = 105, AllergenName = "Sesame", AllergenImage = "sesame", DisplayOrder = 5 });
            list.Add(new AllergenModel_Old { Id = 106, AllergenName = "Tree Nuts", AllergenImage = "peanuts", DisplayOrder = 6 });
            list.Add(new AllergenModel_Old { Id = 107, AllergenName = "Eggs", AllergenImage = "eggs", DisplayOrder = 7 });
            list.Add(new AllergenModel_Old { Id = 108, AllergenName = "Gluten", AllergenImage = "fiber", DisplayOrder = 8 });
            list.Add(new AllergenModel_Old { Id = 109, AllergenName = "Shellfish", AllergenImage = "shellfish", DisplayOrder = 9 });
            list.Add(new AllergenModel_Old { Id = 110, AllergenName = "Soy", AllergenImage = "soy", DisplayOrder = 10 });

            // Shaped as the server's answer: {"data":[{"_id","name","order"}]}.
            return Newtonsoft.Json.Linq.JObject.FromObject(new { data = list.ConvertAll(a => new { _id = a.Id.ToString(), name = a.AllergenName, order = a.DisplayOrder }) });
        }

        public void Dispose()
        {

        }
    }
}
