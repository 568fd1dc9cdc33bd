using QuaraTo.Base;

namespace QuaraTo
{
    /// <summary>
    /// The sign-in landing page: log in, register, Facebook, Twitter, Apple or skip.
    /// </summary>
    public partial class LoginLandingPage : BaseView
    {
        /// <summary>
        /// Builds the page from its XAML.
        /// </summary>
        public LoginLandingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the view model's messages as alerts.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is LoginLandingViewModel vm)
            {
                vm.GenericOKMessageToUser += (o, e) => { if (e != null) { DisplayAlert("QuaraTo", e.MessageToPresent, "OK"); } };
                vm.ConnectivityIssueMessageToUser += (o, e) => { if (e != null) { DisplayAlert("QuaraTo", "Unable to connect to QuaraTo", "OK"); } };
            }
        }
    }
}
