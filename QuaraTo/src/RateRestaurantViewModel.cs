/*
 * Collects a restaurant review that covers allergies: three multiple-choice answers, a comment, a
 * reference code and the allergens the restaurant handled well, then posts it through the
 * restaurant service. Each rating is picked through a cached command that stores the chosen
 * RadioButtonModel. At submit time, that option's ID is turned into a number through a mapping
 * list for each question. SelectedAllergens is the shared working list: OnViewAppearing seeds it
 * from the search or profile allergens, the allergen command toggles entries in it, and the
 * other-allergens modal can replace it outright. Results and failures reach the page only through
 * the AnswerQuestionsError, RatingSubmitted and ConnectivityIssueMessageToUser handlers.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuaraTo.Dtos;
using QuaraTo.Models;
using QuaraTo.DataContainers;
using QuaraTo.Services;
using Newtonsoft.Json;
using Plugin.GoogleAnalytics;
using Microsoft.AppCenter.Crashes;
namespace QuaraTo
{
    [ViewType(typeof(RateRestaurantPage))]
    public class RateRestaurantViewModel : ViewModel, IAllergenViewModel
    {
        public TaskCompletionSource<bool> TaskCompletionSource { get; set; }

        private Command<RadioButtonModel> _accommodationRatingSelectedCommand;
        private Command<RadioButtonModel> _knowledgeabilityRatingSelectedCommand;
        private Command<RadioButtonModel> _comfortabilityRatingSelectedCommand;
        private RestaurantInfoDetails _model;
        private string _commentsText;
        private string _referenceCodeText;
        private string _referenceCode;

        private Command _allergenSelectedVMCommand;
        private Command _selectOtherAllergensCommand;

        private IRestaurantService _restaurantService;

        //Allergens
        public List<AllergenDetailViewModel> AEAllergens2 { get; set; }

        public StackLayout QuaraToAllergensLayout { get; set; }

        /// <summary>
        /// Holds every allergen the user has touched, each with an IsSelected flag. Entries are
        /// flipped rather than removed, so every reader filters on IsSelected == true.
        /// </summary>
        public List<AllergenDetailDto> SelectedAllergens { get; set; }

        //Rating handeling
        public RadioButtonModel SelectedAccommodationRating { get; set; }

        public ObservableCollection<RadioButtonModel> AccommodationRatings { get; set; }

        public Command<RadioButtonModel> AccommodationRatingSelectedCommand
        {
            get
            {
                // Created on first read and reused, so the page binds to the same command instance
                // each time. Executing it only records the chosen option; nothing is sent until
                // submit.
                return _accommodationRatingSelectedCommand ?? (_accommodationRatingSelectedCommand = new Command<RadioButtonModel>((selectedItem) =>
                {
                    SelectedAccommodationRating = selectedItem;
                }));
                
            }

        }

        public RadioButtonModel SelectedKnowledgeabilityRating { get; set; }

        public ObservableCollection<RadioButtonModel> KnowledgeabilityRatings { get; set; }

        /// <summary>
        /// Each list turns a radio button ID into the number posted for that question. Lookups go
        /// by Index, so an ID with no entry here makes submit fail.
        /// </summary>
        private List<RatingMapping> AccomMapping = new List<RatingMapping>();
        private List<RatingMapping> KnowMapping = new List<RatingMapping>();
        private List<RatingMapping> ConfMapping = new List<RatingMapping>();

        public RateRestaurantViewModel()
        {
            // IDs are the zero-based positions of the options, best answer first, and the mapping
            // lists below rely on that order.
            var radioButtons = new List<RadioButtonModel>()
            {
                new RadioButtonModel() { ID = 0, Text = "Yes" },
                new RadioButtonModel() { ID = 1, Text = "Yes, but with difficulty" },
                new RadioButtonModel() { ID = 2, Text = "No" }
            };
            AccommodationRatings = new ObservableCollection<RadioButtonModel>(radioButtons);

            radioButtons = new List<RadioButtonModel>()
            {
                new RadioButtonModel() { ID = 0, Text = "Extremely Knowledgeable" },
                new RadioButtonModel() { ID = 1, Text = "Quite Knowledgeable" },
                new RadioButtonModel() { ID = 2, Text = "Somewhat Knowledgeable" },
                new RadioButtonModel() { ID = 3, Text = "Not Very Knowledgeable" }
            };
            KnowledgeabilityRatings = new ObservableCollection<RadioButtonModel>(radioButtons);

            // Reverses the scale so the best answer sends the highest number: picking "Yes" (ID 0)
            // sends 3 and "No" (ID 2) sends 1.
            AccomMapping.Add(new RatingMapping() { Index = 0, RatingToSend = 3 });
            AccomMapping.Add(new RatingMapping() { Index = 1, RatingToSend = 2 });
            AccomMapping.Add(new RatingMapping() { Index = 2, RatingToSend = 1 });

            // Same reversal over four options: ID 0 sends 4 and ID 3 sends 1, so RatingToSend is
            // the option count minus the ID.
            KnowMapping.Add(new RatingMapping() { Index = 0, RatingToSend = 4 });
            KnowMapping.Add(new RatingMapping() { Index = 1, RatingToSend = 3 });
            KnowMapping.Add(new RatingMapping() { Index = 2, RatingToSend = 2 });
            KnowMapping.Add(new RatingMapping() { Index = 3, RatingToSend = 1 });

            radioButtons = new List<RadioButtonModel>()
            {
                new RadioButtonModel() { ID = 0, Text = "Extremely Comfortable" },
                new RadioButtonModel() { ID = 1, Text = "Very Comfortable" },
                new RadioButtonModel() { ID = 2, Text = "Somewhat Comfortable" },
                new RadioButtonModel() { ID = 3, Text = "Somewhat Uncomfortable" },
                new RadioButtonModel() { ID = 4, Text = "Uncomfortable Enough That I \nWould Choose to Eat Elsewhere" }
            };
            ComfortabilityRatings = new ObservableCollection<RadioButtonModel>(radioButtons);

            // Five options, so ID 0 sends 5 and ID 4, the last and most negative answer, sends 1.
            ConfMapping.Add(new RatingMapping() { Index = 0, RatingToSend = 5 });
            ConfMapping.Add(new RatingMapping() { Index = 1, RatingToSend = 4 });
            ConfMapping.Add(new RatingMapping() { Index = 2, RatingToSend = 3 });
            ConfMapping.Add(new RatingMapping() { Index = 3, RatingToSend = 2 });
            ConfMapping.Add(new RatingMapping() { Index = 4, RatingToSend = 1 });
        }

        public Command<RadioButtonModel> KnowledgeabilityRatingSelectedCommand
        {
            get
            {
                // Same caching as the accommodation command; executing it only stores the
                // knowledge choice.
                return _knowledgeabilityRatingSelectedCommand ?? (_knowledgeabilityRatingSelectedCommand = new Command<RadioButtonModel>((selectedItem) =>
                {
                    SelectedKnowledgeabilityRating = selectedItem;
                }));

            }

        }

        public RadioButtonModel SelectedComfortabilityRating { get; set; }

        public ObservableCollection<RadioButtonModel> ComfortabilityRatings { get; set; }

        public Command<RadioButtonModel> ComfortabilityRatingSelectedCommand
        {
            get
            {
                return _comfortabilityRatingSelectedCommand ?? (_comfortabilityRatingSelectedCommand = new Command<RadioButtonModel>((selectedItem) =>
                {
                    SelectedComfortabilityRating = selectedItem;
                }));

            }

        }

        /// <summary>
        /// These handlers are called with Invoke and no null check, so the page must attach
        /// AnswerQuestionsError, ConnectivityIssueMessageToUser and RatingSubmitted before the
        /// matching paths run.
        /// </summary>
        public EventHandler<MessageErrorEventArgs> AnswerQuestionsError { get; set; }
        public EventHandler<MessageEventArgs> ConnectivityIssueMessageToUser { get; set; }
        /// <summary>
        /// Only its Id is used here, as the restaurant identifier in the rating request, so it must
        /// be set before submitting.
        /// </summary>
        public RestaurantViewModel RestaurantVM { get; set; }

        public RestaurantInfoDetails Restaurant
        {
            get { return _model; }
            set
            {
                _model = value;
            }
        }

        public IRestaurantService RestaurantService
        {
            // Resolved on first use and kept in the field, so later reads reuse the same service
            // instance.
            get { return _restaurantService ?? (_restaurantService = Resolver.Resolve<IRestaurantService>()); }
        }

        public EventHandler<EventArgs> RatingSubmitted { get; set; }

        

        public String CommentsText
        {
            get { return _commentsText; }
            set
            {
                SetProperty(ref _commentsText, value, "CommentsText");
            }
        }

        /// <summary>
        /// The value of this property, not ReferenceCode, is what submit sends as referenceCode.
        /// </summary>
        public String ReferenceCodeText
        {
            get { return _referenceCodeText; }
            set
            {
                SetProperty(ref _referenceCodeText, value, "ReferenceCodeText");
            }
        }

        public String ReferenceCode
        {
            get { return _referenceCode; }
            set
            {
                SetProperty(ref _referenceCode, value, "ReferenceCode");
            }
        }

        /// <summary>
        /// These getters read _model and its address directly, so Restaurant must be set before the
        /// page binds to them. An empty logo URL falls back to the image name "wsc".
        /// </summary>
        public string RestaurantImage
        {
            get 
            {
                if (_model.logoUrl.Length > 0)
                {
                    return _model.logoUrl;

                }
                else
                {
                    return "wsc";
                }
                
            }
        }

        /// <summary>
        /// An empty description shows a placeholder name instead of a blank title.
        /// </summary>
        public string RestaurantName
        {
            get
            {
                if (_model.description.Length > 0)
                {
                    return _model.description;
                    
                }
                else
                {
                    return "Restaurant Name Not Available";
                }
                
            }
            
        }

        /// <summary>
        /// The address parts and the phone number return the stored text when it is non-empty and
        /// an empty string otherwise.
        /// </summary>
        public string RestaurantAddress1
        {
            get
            {
                if (_model.address.line1.Length > 0)
                {
                    return _model.address.line1;

                }
                else
                {
                    return "";
                }

            }

        }

        public string RestaurantCity
        {
            get
            {
                if (_model.address.city.Length > 0)
                {
                    return _model.address.city;

                }
                else
                {
                    return "";
                }

            }
        }

        public string RestaurantState
        {
            get
            {
                if (_model.address.state.Length > 0)
                {
                    return _model.address.state;

                }
                else
                {
                    return "";
                }

            }
        }

        public string RestaurantZipCode
        {
            get
            {
                if (_model.address.zip.Length > 0)
                {
                    return _model.address.zip;

                }
                else
                {
                    return "";
                }

            }
        }

        public string RestaurantPhone
        {
            get
            {
                if (_model.phone.Length > 0)
                {
                    return _model.phone;

                }
                else
                {
                    return "";
                }

            }
        }

        public Command GetSubmitRatingCommand
        {
            get
            {
                // A new Command is built on every read of this property, and its can-execute check
                // always allows running. Overlapping runs are blocked by the IsBusy test in
                // ExecuteSubmitRatingCommand instead.
                return new Command(async () => await ExecuteSubmitRatingCommand(), () =>
                {
                    return true;

                });

            }

        }

        public async Task ExecuteSubmitRatingCommand()
        {
            // A second tap while a submission is in flight returns here, so only one request runs
            // at a time.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {

                // All three questions must be answered; the comment, reference code and allergens
                // may be left empty.
                if (SelectedAccommodationRating != null && SelectedKnowledgeabilityRating != null && SelectedComfortabilityRating != null)
                {

                    // Find returns null for an ID that has no mapping, and reading RatingToSend
                    // then throws, which the catch below reports as a submit failure. Example:
                    // comfort ID 2 finds Index 2 and sends 3.
                    int accomRankingToSend = AccomMapping.Find(ind => ind.Index == SelectedAccommodationRating.ID).RatingToSend;
                    int knowRankingToSend = KnowMapping.Find(ind => ind.Index == SelectedKnowledgeabilityRating.ID).RatingToSend;
                    int confRankingToSend = ConfMapping.Find(ind => ind.Index == SelectedComfortabilityRating.ID).RatingToSend;

                    // Only entries still flagged as selected are sent. A name toggled off stays in
                    // SelectedAllergens but is left out here.
                    var allergyList = new List<string>();               

                    foreach (var allergen in SelectedAllergens)
                    {
                        if (allergen.IsSelected == true)
                        {
                             allergyList.Add(allergen.AllergenName);
                        }
                    }

                    ReviewToSendDto reviewToSendDto = new ReviewToSendDto()
                    {
                        accommodationRating = accomRankingToSend,
                        knowledgabilityRating = knowRankingToSend,
                        comfortabilityRating = confRankingToSend,
                        comment = CommentsText,
                        allergyFriendlyFor = allergyList,
                        referenceCode = ReferenceCodeText
                    };

                    // A token created with false is never canceled, so the request runs until it
                    // completes or fails.
                    var cancellationToken = new CancellationToken(false);

                    // The service returns a JSON token, and a null result is treated as a failed
                    // request.
                    var result = await RestaurantService.SendRestaurantRating(QuaraToApp.QuaraToAppSettings.BearerAccessToken, RestaurantVM.Id, reviewToSendDto, cancellationToken);

                    if (result != null)
                    {
                        // IsBusy is cleared on every path before an event is raised, so the page
                        // can submit again after an error.
                        IsBusy = false;
                        // Only the first message is checked, and its severity is lower-cased
                        // before the prefix test, so "Error" and "ERROR_x" both count as failures.
                        // Any other result, including one with no messages, counts as success.
                        if (result["messages"] != null && result["messages"].HasValues && result["messages"][0]["severity"] != null && ((string)result["messages"][0]["severity"]).ToLower().StartsWith("error") == true)
                        {

                            // The server's message text is appended in brackets to the error shown
                            // to the user.
                            string errorMessage = (string)result["messages"][0]["message"];
                            AnswerQuestionsError.Invoke(this, new MessageErrorEventArgs(AEMessageError.OtherError, 1, "There was an issue submitting your review. Please try again. [" + errorMessage + "]"));
                        }
                        else
                        {

                            RatingSubmitted.Invoke(this, new EventArgs());

                        }
                    }
                    else
                    {
                        IsBusy = false;
                        AnswerQuestionsError.Invoke(this, new MessageErrorEventArgs(AEMessageError.OtherError, 1, "There was an issue submitting your review. Please try again."));

                    }
                }
                else
                {
                    IsBusy = false;
                    // The second argument is 0 here, for unanswered questions, and 1 on every
                    // submission failure path.
                    AnswerQuestionsError.Invoke(this, new MessageErrorEventArgs(AEMessageError.OtherError, 0, "Please provide an answer for all three questions."));
                }

            }
            catch (Exception ex)
            {
                IsBusy = false;
                // The exception is reported to both Google Analytics and App Center before the
                // user sees the generic error.
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
                AnswerQuestionsError.Invoke(this, new MessageErrorEventArgs(AEMessageError.OtherError, 1, "There was an issue submitting your review. Please try again."));
            }

        }

        public Command AllergenSelectedVMCommand
        {
            get
            {
                // Cached like the rating commands; the can-execute check always allows running.
                return _allergenSelectedVMCommand ?? (_allergenSelectedVMCommand = new Command<AllergenDetailViewModel>
                    (async (allergen) => await ExecuteAllergenSelectedVMCommand(allergen), (allergen) =>
                        {

                            return true;
                        }
                    )
                );

            }

        }

        /// <summary>
        /// Runs the shared CommonProfileCommands handling for the tapped allergen view model, then
        /// brings SelectedAllergens in line with the tap.
        /// </summary>
        public async Task ExecuteAllergenSelectedVMCommand(AllergenDetailViewModel allergenVM)
        {
            CommonProfileCommands.ExecuteAllergenSelectedCommand(allergenVM, false, false, false,true);

            //check to see if allergen already exists
            var selectedAllergen = SelectedAllergens.Find(x => x.AllergenName.ToLower() == allergenVM.AllergenName.ToLower());
            // Names match case-insensitively, so tapping "Peanuts" when "peanuts" is stored flips
            // that entry instead of adding a second one. Each later tap toggles IsSelected again.
            if (selectedAllergen != null)
            {
                selectedAllergen.IsSelected = !selectedAllergen.IsSelected;
            }
            else
            {
                // A name not yet in the list is added already selected, so its first tap counts as
                // choosing it.
                SelectedAllergens.Add(new AllergenDetailDto()
                {
                    IsSelected = true,
                    AllergenName = allergenVM.AllergenName

                });
            }

        }

        public Command SelectOtherAllergensCommand
        {
            get
            {
                return _selectOtherAllergensCommand ?? (_selectOtherAllergensCommand = new Command(async () => await ExecuteSelectOtherAllergensCommand(), () =>
                {

                    return true;
                }));

            }

        }

        public async Task ExecuteSelectOtherAllergensCommand()
        {
            // The awaited list replaces SelectedAllergens entirely. The task completes only when
            // the pushed view model sets a result on the task source.
            SelectedAllergens = await DisplayOtherAllergensPageAsync();

            // The modal is popped here, once its result has arrived.
            QuaraToApp.LostOurNav.PopModalAsync(true);
            
            // The allergen layout is rebuilt right away only on Android.
            Device.OnPlatform(Android: async () =>
            {
                await DisplayAllergensForUser();
          
            });

        }

        Task<List<AllergenDetailDto>> DisplayOtherAllergensPageAsync()
        {
            // The task source is handed to the pushed view model, which completes it; until then
            // the returned task stays pending.
            var tcs = new TaskCompletionSource<List<AllergenDetailDto>>();

            // Both platforms push the same view model with the same setup and pass it the current
            // list, so existing selections show in the modal. On any other platform nothing is
            // pushed.
            Device.OnPlatform(iOS: () =>
            {

                QuaraToApp.LostOurNav.PushModalAsync<OtherAllergensForAndroidViewModel>(
                     (vm, p) =>
                     {
                         vm.SelectedAllergens = this.SelectedAllergens;
                         vm.TaskCompletionSourceForSelectedAllergens = tcs;
                         vm.UserCanSelect = true;
                     });
            
            },
            Android: () =>
            {
                QuaraToApp.LostOurNav.PushModalAsync<OtherAllergensForAndroidViewModel>(
                     (vm, p) =>
                     {
                         vm.SelectedAllergens = this.SelectedAllergens;
                         vm.TaskCompletionSourceForSelectedAllergens = tcs;
                         vm.UserCanSelect = true;
                     });
           
            });

            return tcs.Task;
        }

        private async Task DisplayAllergensForUser()
        {
            // Gathers the names of selected entries only, then rebuilds AEAllergens2 and redraws
            // QuaraToAllergensLayout from them. The layout call also receives the full list,
            // including deselected entries.
            var allergenStringList = new List<String>();
            foreach (var allergen in SelectedAllergens)
            {
                if (allergen.IsSelected == true)
                {
                     allergenStringList.Add(allergen.AllergenName);
                }
            }

            AEAllergens2 = CommonProfileBindings.SetupBindingsForAllergiesToDisplayOnLightBackground(allergenStringList, true);

            CommonProfileBindings.SetupAllergenLayout(this, QuaraToAllergensLayout, true, SelectedAllergens,"forRateRestaurantViewModel");
        }

        private bool IsProfileFlow()
        {
            var isProfileFlow = false;
            // True only when the app's recorded origin is EditUserProfile.
            if (QuaraToApp.WhereComingFrom == WhereComingFrom.EditUserProfile)
            {
                isProfileFlow = true;
            }
                
            return isProfileFlow;
        }

        private void SetupSearchAllergens()
        {
            // A null or empty search list leaves SelectedAllergens unchanged. Names are appended
            // as selected without checking for ones already present, and SelectedAllergens must
            // already exist, which OnViewAppearing ensures.
            if (QuaraToApp.MySearchAllergens != null && QuaraToApp.MySearchAllergens.Count > 0)
            {
                foreach (var allergen in QuaraToApp.MySearchAllergens)
                {

                    SelectedAllergens.Add(new AllergenDetailDto()
                    {
                        IsSelected = true,
                        AllergenName = allergen

                    });

                }

            }
        }

        private void SetupProfileAllergens(UserProfileViewModelSuper profile)
        {
            // Seeds the list from the fetched profile the same way; profile itself must be
            // non-null.
            if (profile.AllergensList != null && profile.AllergensList.Count > 0)
            {
                foreach (var allergen in profile.AllergensList)
                {

                    SelectedAllergens.Add(new AllergenDetailDto()
                    {
                        IsSelected = true,
                        AllergenName = allergen.AllergenName

                    });

                }

            }
         }

        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

           
            // When offline, the page is only told about connectivity, with an empty message, and
            // no allergens are loaded or drawn.
            if (!QuaraToApp.IsConnected)
            {
                ConnectivityIssueMessageToUser.Invoke(this, new MessageEventArgs(""));

            }
            else
            {

                // Seeding runs only while the list is empty, so returning to the page keeps the
                // user's toggles, including entries switched off.
                if (SelectedAllergens == null)
                {
                    SelectedAllergens = new List<AllergenDetailDto>();
                }

                if (SelectedAllergens != null && SelectedAllergens.Count == 0)
                {
                    // The profile is fetched whenever seeding runs, even when the override then
                    // takes the allergens from the search instead.
                    var profileJson = await Resolver.Resolve<IProfileService>().GetProfileAsync(QuaraToApp.QuaraToAppSettings.BearerAccessToken, "", new CancellationToken(false));
                    var profile = DtoToModelConverter.ConvertToUserProfileViewModel(JOjbectToDtoConverter.ConvertToProfile(profileJson));
                   
                    // Both branches choose the same way: the override setting picks the search
                    // allergens when true and the profile allergens otherwise.
                    if (IsProfileFlow() == true)
                    {
                        if (Settings.SearchAllergensOverride == true)
                        {
                            SetupSearchAllergens();
                        }
                        else
                        {
                            SetupProfileAllergens(profile);
                        }
                    }
                    else
                    {
                        if (Settings.SearchAllergensOverride == true)
                        {
                            SetupSearchAllergens();
                        }
                        else
                        {
                            SetupProfileAllergens(profile);
                        }
                    }
                 }

                // Redraws on every appearance while online, whether or not seeding ran.
                await DisplayAllergensForUser();
            }

        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();

            // The page view is recorded when the page is left, not when it appears.
            GoogleAnalytics.Current.Tracker.SendView("RateRestaurantPage");

        }
    }
}
