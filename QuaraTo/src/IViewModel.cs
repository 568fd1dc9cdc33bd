/*
 * Members a view model must expose: a navigation service, a navigation wrapper and a busy flag.
 */
using Xamarin.Forms;

namespace QuaraTo
{
    public interface IViewModel
    {
        INavigationService NavigationService { get; set; }
        ViewModelNavigation Navigation { get; set; }

        bool IsBusy { get; set; }
    }
}
