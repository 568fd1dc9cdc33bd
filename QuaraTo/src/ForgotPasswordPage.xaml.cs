using QuaraTo.Base;

namespace QuaraTo
{
    /// <summary>
    /// The page that sends a password recovery e-mail.
    /// </summary>
    public partial class ForgotPasswordPage : BaseView
    {
        /// <summary>
        /// Builds the page from its XAML.
        /// </summary>
        public ForgotPasswordPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the view model's messages and warnings as alerts.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is ForgotPasswordViewModel vm)
            {
                vm.GenericOKMessageToUser += (o, e) => { if (e != null) { DisplayAlert("QuaraTo", e.MessageToPresent, "OK"); } };
                vm.WarningMessageToUser += (o, e) => { if (e != null) { DisplayAlert("QuaraTo", e.MessageToPresent, "OK"); } };
            }
        }
    }
}
