using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// The "Other Allergies" picker: every allergen of the server's list, hidden ones included,
    /// with the caller's current choices selected. Done hands the changed choices back.
    /// </summary>
    [ViewType(typeof(OtherAllergensForAndroidPage))]
    public class OtherAllergensForAndroidViewModel : ViewModel
    {
        private List<AllergenDetailDto> _allergens;
        private Command _allergenTappedCommand;
        private Command _doneCommand;

        /// <summary>
        /// Gets or sets the caller's choices; Done updates this same list.
        /// </summary>
        public List<AllergenDetailDto> SelectedAllergens { get; set; }

        /// <summary>
        /// Gets or sets the source that Done completes with SelectedAllergens.
        /// </summary>
        public TaskCompletionSource<List<AllergenDetailDto>> TaskCompletionSourceForSelectedAllergens { get; set; }

        /// <summary>
        /// Gets or sets whether the user may change the choices.
        /// </summary>
        public bool UserCanSelect { get; set; }

        /// <summary>
        /// Gets or sets the rows shown, one per allergen of the server's list.
        /// </summary>
        public List<AllergenDetailDto> Allergens
        {
            get { return _allergens; }
            set { SetProperty(ref _allergens, value); }
        }

        /// <summary>
        /// Gets the command that toggles a row when UserCanSelect is true.
        /// </summary>
        public Command AllergenTappedCommand
        {
            get
            {
                return _allergenTappedCommand ?? (_allergenTappedCommand = new Command<AllergenDetailDto>((allergen) =>
                {
                    if (UserCanSelect && allergen != null)
                    {
                        allergen.IsSelected = !allergen.IsSelected;
                    }
                }));
            }
        }

        /// <summary>
        /// Gets the command that writes the rows into SelectedAllergens and completes the source.
        /// </summary>
        public Command DoneCommand
        {
            get { return _doneCommand ?? (_doneCommand = new Command(ExecuteDoneCommand)); }
        }

        /// <summary>
        /// Builds the rows from the server's allergen list the first time the page appears.
        /// </summary>
        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            if (Allergens != null)
            {
                return;
            }

            if (QuaraToApp.QuaraToAllergensAll == null)
            {
                QuaraToApp.QuaraToAllergensAll = JOjbectToDtoConverter.ConvertToAllergens(await Resolver.Resolve<IAllergenService>().GetAllergensAsync(""));
            }

            var chosen = SelectedAllergens ?? new List<AllergenDetailDto>();
            Allergens = (QuaraToApp.QuaraToAllergensAll?.data ?? new List<AllergenDetailDto>()).OrderBy(a => a.order).Select(a => new AllergenDetailDto
            {
                AllergenName = a.name,
                IsSelected = chosen.Any(c => c.IsSelected && c.AllergenName.ToLower() == a.name.ToLower()),
                AllowClickable = UserCanSelect
            }).ToList();
        }

        void ExecuteDoneCommand()
        {
            if (SelectedAllergens == null)
            {
                SelectedAllergens = new List<AllergenDetailDto>();
            }

            foreach (var row in Allergens ?? new List<AllergenDetailDto>())
            {
                var existing = SelectedAllergens.Find(x => x.AllergenName.ToLower() == row.AllergenName.ToLower());
                if (existing != null)
                {
                    existing.IsSelected = row.IsSelected;
                }
                else if (row.IsSelected)
                {
                    SelectedAllergens.Add(new AllergenDetailDto { AllergenName = row.AllergenName, IsSelected = true });
                }
            }

            TaskCompletionSourceForSelectedAllergens?.TrySetResult(SelectedAllergens);
        }
    }
}
