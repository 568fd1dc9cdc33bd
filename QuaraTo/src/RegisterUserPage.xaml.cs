using QuaraTo.Base;

namespace QuaraTo
{
    /// <summary>
    /// The registration form, and the profile's edit form.
    /// </summary>
    public partial class RegisterUserPage : BaseView
    {
        /// <summary>
        /// Builds the page from its XAML.
        /// </summary>
        public RegisterUserPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the allergen layout to the view model and shows its messages as alerts.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is RegisterUserViewModel vm)
            {
                vm.QuaraToAllergensLayout = QuaraToAllergensLayout;
                if (vm.IsEditMode)
                {
                    Title = "Edit Profile";
                }
                vm.WarningMessageToUser += (o, e) => { if (e != null) { DisplayAlert("QuaraTo", e.MessageToPresent, "OK"); } };
                vm.GenericOKMessageToUser += (o, e) => { if (e != null) { DisplayAlert("QuaraTo", e.MessageToPresent, "OK"); } };
            }
        }
    }
}
