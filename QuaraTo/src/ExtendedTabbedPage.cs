using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// The iOS main page: a TabbedPage whose renderer reads SwipeEnabled and TintColor, and which
    /// tells when the tab on screen is about to change and has changed.
    /// </summary>
    public class ExtendedTabbedPage : TabbedPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedTabbedPage"/> class.
        /// </summary>
        public ExtendedTabbedPage()
        {
            this.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(CurrentPage))
                {
                    this.CurrentPageChanging?.Invoke();
                }
            };
        }

        /// <summary>
        /// Raised before another tab is shown.
        /// </summary>
        public event CurrentPageChangingEventHandler CurrentPageChanging;

        /// <summary>
        /// Raised after another tab is shown.
        /// </summary>
        public event CurrentPageChangedEventHandler CurrentPageChanged;

        /// <summary>
        /// Gets or sets whether the user can swipe between tabs.
        /// </summary>
        public bool SwipeEnabled { get; set; }

        /// <summary>
        /// Gets or sets the colour of the selected tab.
        /// </summary>
        public Color TintColor { get; set; }

        /// <summary>
        /// Raises CurrentPageChanged.
        /// </summary>
        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            this.CurrentPageChanged?.Invoke();
        }
    }
}
