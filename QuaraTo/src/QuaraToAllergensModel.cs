/*
 * Loads allergens from an IAllergenService, parses the JSON into AllergenDto and appends each
 * entry to the list passed to Setup. It then copies every entry of that list into AllAllergens,
 * and only those whose order is not 999999 into DisplayAllergens. The constructor creates both
 * collections and resolves the service through Resolver, so it must run before Setup.
 */
using System;
using System.Net.Http;
 
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using QuaraTo;

namespace QuaraTo {
    public class QuaraToAllergensModel {
        private IAllergenService _allergenSvc;

        public ObservableCollection<AllergenModel> DisplayAllergens { get; set; }
        public ObservableCollection<AllergenModel> AllAllergens { get; set; }

        public QuaraToAllergensModel()
        {
            DisplayAllergens = new ObservableCollection<AllergenModel>();
            AllAllergens = new ObservableCollection<AllergenModel>();
            _allergenSvc = Resolver.Resolve<IAllergenService>();
        }

        public async Task Setup(ObservableCollection<AllergenModel> allergensList)
        {
            // Awaiting the ContinueWith task also waits for the continuation, so the loop below
            // sees the appended entries; an exception thrown inside the continuation surfaces from
            // this await.
            await _allergenSvc.GetAllergensAsync("").ContinueWith(task =>
            {
                // Result is read only after ruling out a faulted or cancelled task, because
                // reading it in those states would throw.
                if (!task.IsFaulted && !task.IsCanceled && task != null && task.Result != null)
                {
                
                    var jsonObject = task.Result as JObject;
                    // If the first message's severity starts with "error" in any case, for example
                    // "Error", parsing is skipped and the list is left as it was.
                    if(jsonObject != null && jsonObject["messages"] != null && jsonObject["messages"].HasValues && jsonObject["messages"][0]["severity"] != null && ((string)jsonObject["messages"][0]["severity"]).ToLower().StartsWith("error") == true)
                    {
                        //we do nothing because we will get a severity of error at some timesand we know how to handle it
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(jsonObject.ToString()))
                        {
                            // Deserialization runs on a thread-pool task and .Result blocks until
                            // it ends. The error handler marks each error as handled, so bad parts
                            // are skipped and the result may be partial or null, which the ?.
                            // chain below tolerates.
                            var fetched = Task.Run<AllergenDto>(() =>
                            {
                                return JsonConvert.DeserializeObject<AllergenDto>(jsonObject.ToString(),
                                         new JsonSerializerSettings
                                         {
                                             Error = (sender, args) =>
                                             {
                                                 args.ErrorContext.Handled = true;
                                             }
                                         });
                            }).Result;
                            // The fetched allergens join the passed-in list, which fills both lists below.
                            fetched?.data?.ForEach(a => allergensList.Add(new AllergenModel { _id = a._id, name = a.name, order = a.order }));
                        }
                    }

                    
                }
            });

            // Neither collection is cleared first, so calling Setup twice adds every entry again.
            foreach (AllergenModel allergen in allergensList)
            {
                AllAllergens.Add(allergen);
                // For example, an entry with order 3 goes into both lists, while one with order
                // 999999 goes only into AllAllergens.
                if (allergen.order != 999999)
                {
                    DisplayAllergens.Add(allergen);
                }
            }
        }
    }
}
