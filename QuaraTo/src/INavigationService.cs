using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// The navigation that a view model is handed by ViewFactory.
    /// </summary>
    public interface INavigationService
    {
    }

    /// <summary>
    /// Wraps the navigation of the app's main page.
    /// </summary>
    public class NavigationService : INavigationService
    {
        readonly INavigation _navigation;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationService"/> class.
        /// </summary>
        public NavigationService(INavigation navigation)
        {
            this._navigation = navigation;
        }
    }
}
