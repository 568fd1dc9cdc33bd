using QuaraTo.Base;

namespace QuaraTo
{
    /// <summary>
    /// The username and password log-in page.
    /// </summary>
    public partial class AELoginPage : BaseView
    {
        /// <summary>
        /// Builds the page from its XAML.
        /// </summary>
        public AELoginPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows a failed log-in and a missing connection as alerts.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is AELoginViewModel vm)
            {
                vm.LoginFailure += (o, e) => { if (e != null) { DisplayAlert("QuaraTo", e.Description, "OK"); } };
                vm.ConnectivityIssueMessageToUser += (o, e) => { if (e != null) { DisplayAlert("QuaraTo", "Unable to connect to QuaraTo", "OK"); } };
            }
        }
    }
}
