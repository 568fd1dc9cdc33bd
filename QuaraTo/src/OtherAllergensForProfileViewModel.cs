using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// "Other Allergies" for the profile: every allergen (order 999999 included) with the
    /// profile's selected; each tap saves the profile's allergies as the tiles do.
    /// </summary>
    [ViewType(typeof(OtherAllergensForProfilePage))]
    public class OtherAllergensForProfileViewModel : ViewModel
    {
        List<AllergenDetailViewModel> _allergens;
        Command _allergenSelectedCommand;
        Command _doneCommand;

        /// <summary>
        /// Gets or sets the source that Done completes.
        /// </summary>
        public TaskCompletionSource<bool> TaskCompletionSource { get; set; }

        /// <summary>
        /// Gets or sets the rows, one per allergen.
        /// </summary>
        public List<AllergenDetailViewModel> Allergens
        {
            get { return _allergens; }
            set { SetProperty(ref _allergens, value); }
        }

        /// <summary>
        /// Toggles a row and posts the profile's allergies.
        /// </summary>
        public Command AllergenSelectedCommand
        {
            get
            {
                return _allergenSelectedCommand ?? (_allergenSelectedCommand = new Command<AllergenDetailViewModel>(async (allergen) =>
                {
                    await CommonProfileCommands.ExecuteAllergenSelectedCommand(allergen, false, true, true, true);
                }));
            }
        }

        /// <summary>
        /// Completes TaskCompletionSource so the profile closes the page.
        /// </summary>
        public Command DoneCommand => _doneCommand ?? (_doneCommand = new Command(() => TaskCompletionSource?.TrySetResult(true)));

        /// <summary>
        /// Builds the rows with the profile's allergies selected.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (QuaraToApp.MyProfileAllergens == null)
            {
                QuaraToApp.MyProfileAllergens = new List<string>();
            }
            Allergens = await OtherAllergensViewModel.BuildAllAllergensAsync(QuaraToApp.MyProfileAllergens);
        }
    }
}
