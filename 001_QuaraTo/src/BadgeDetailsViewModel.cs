using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// One badge as BadgePopup shows it: its label, picture and description.
    /// </summary>
    public class BadgeDetailsViewModel : ViewModel
    {
        private string _name;
        private string _label;
        private string _description;
        private string _image;
        private Command _closeCommand;

        /// <summary>
        /// Gets or sets the badge's name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Gets or sets the badge's title.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }

        /// <summary>
        /// Gets or sets the badge's description.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        /// <summary>
        /// Gets or sets the badge's picture.
        /// </summary>
        public string Image
        {
            get { return _image; }
            set { SetProperty(ref _image, value); }
        }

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
