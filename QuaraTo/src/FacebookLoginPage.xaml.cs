using QuaraTo.Base;

namespace QuaraTo
{
    /// <summary>
    /// The page behind which the platform runs Facebook's sign-in; its view model waits for the result.
    /// </summary>
    public partial class FacebookLoginPage : BaseView
    {
        /// <summary>
        /// Builds the page from its XAML.
        /// </summary>
        public FacebookLoginPage()
        {
            InitializeComponent();
        }
    }
}
