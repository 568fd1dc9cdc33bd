/*
 * Describes an allergen picker view model: the list of allergen item view models and the layout
 * hosting them. It also exposes commands for choosing one allergen or other allergens, and an
 * awaitable handler for a single selection.
 */
using QuaraTo.Services;
using QuaraTo.ViewLabels;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application;

namespace QuaraTo
{
    public interface IAllergenViewModel
    {
        List<AllergenDetailViewModel> AEAllergens2 { get; set; }
        StackLayout QuaraToAllergensLayout { get; set; }
        Command AllergenSelectedVMCommand { get; }
        Command SelectOtherAllergensCommand { get; }
        Task ExecuteAllergenSelectedVMCommand(AllergenDetailViewModel allergenVM);
    }
}
