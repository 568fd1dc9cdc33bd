using Rg.Plugins.Popup.Pages;

namespace QuaraTo
{
    /// <summary>
    /// A popup that describes one of a restaurant's badges.
    /// </summary>
    public partial class BadgePopup : PopupPage
    {
        /// <summary>
        /// Builds the popup.
        /// </summary>
        public BadgePopup()
        {
            InitializeComponent();
        }
    }
}
