using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// "Other Allergies" during registration: every allergen (order 999999 included) with the
    /// form's choices selected. Done hands the updated choices back; nothing is saved here.
    /// </summary>
    [ViewType(typeof(OtherAllergensPage))]
    public class OtherAllergensViewModel : ViewModel
    {
        List<AllergenDetailViewModel> _allergens;
        Command _allergenSelectedCommand;
        Command _doneCommand;

        /// <summary>
        /// Gets or sets the form's choices; taps update this same list.
        /// </summary>
        public List<AllergenDetailDto> SelectedAllergens { get; set; }

        /// <summary>
        /// Gets or sets the source that Done completes with SelectedAllergens.
        /// </summary>
        public TaskCompletionSource<List<AllergenDetailDto>> TaskCompletionSource { get; set; }

        /// <summary>
        /// Gets or sets the rows, one per allergen.
        /// </summary>
        public List<AllergenDetailViewModel> Allergens
        {
            get { return _allergens; }
            set { SetProperty(ref _allergens, value); }
        }

        /// <summary>
        /// Toggles a row and records it in SelectedAllergens.
        /// </summary>
        public Command AllergenSelectedCommand
        {
            get
            {
                return _allergenSelectedCommand ?? (_allergenSelectedCommand = new Command<AllergenDetailViewModel>(async (allergen) =>
                {
                    await CommonProfileCommands.ExecuteAllergenSelectedCommand(allergen, false, false, false, true);
                    var existing = SelectedAllergens.Find(x => x.AllergenName == allergen.AllergenName);
                    if (existing != null)
                    {
                        existing.IsSelected = allergen.IsSelected;
                    }
                    else
                    {
                        SelectedAllergens.Add(new AllergenDetailDto { AllergenName = allergen.AllergenName, IsSelected = allergen.IsSelected });
                    }
                }));
            }
        }

        /// <summary>
        /// Completes TaskCompletionSource with the choices.
        /// </summary>
        public Command DoneCommand => _doneCommand ?? (_doneCommand = new Command(() => TaskCompletionSource?.TrySetResult(SelectedAllergens)));

        /// <summary>
        /// Builds the rows from the full allergen list.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (SelectedAllergens == null)
            {
                SelectedAllergens = new List<AllergenDetailDto>();
            }
            var selected = SelectedAllergens.Where(x => x.IsSelected).Select(x => x.AllergenName).ToList();
            Allergens = await BuildAllAllergensAsync(selected);
        }

        /// <summary>
        /// One styled row per allergen of the server's list, hidden ones included, in list order.
        /// </summary>
        internal static async Task<List<AllergenDetailViewModel>> BuildAllAllergensAsync(List<string> selected)
        {
            if (QuaraToApp.QuaraToAllergensAll == null)
            {
                QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await Resolver.Resolve<IAllergenService>().GetAllergensAsync(""));
            }
            var rows = new List<AllergenDetailViewModel>();
            if (QuaraToApp.QuaraToAllergensAll?.data == null)
            {
                return rows;
            }
            foreach (var item in QuaraToApp.QuaraToAllergensAll.data.OrderBy(x => x.order).ThenBy(x => x.name))
            {
                var row = new AllergenDetailViewModel { AllergenName = item.name, IsSelected = selected != null && selected.Contains(item.name), AllowClickable = true };
                // Styles the row for its state without toggling it.
                await CommonProfileCommands.ExecuteAllergenSelectedCommand(row, false, false, false, false);
                rows.Add(row);
            }
            return rows;
        }
    }
}
