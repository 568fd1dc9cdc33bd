using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// One badge as BadgePopup shows it (its label, picture and description), with the command that
    /// closes the popup.
    /// </summary>
    public class BadgeDetailsViewModel : BadgeViewModel
    {
        private Command _closeCommand;

        /// <summary>
        /// Gets or sets the restaurant that holds the badge.
        /// </summary>
        public RestaurantViewModel Restaurant { get; set; }

        /// <summary>
        /// Gets the command that closes the popup.
        /// </summary>
        public Command CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new Command(async () => await PopupNavigation.Instance.PopAsync())); }
        }
    }
}
