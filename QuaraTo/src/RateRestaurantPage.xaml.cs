using System;
using QuaraTo.Base;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// Rates one restaurant: three questions, allergen tiles, a comment and a reference code.
    /// </summary>
    public partial class RateRestaurantPage : BaseView
    {
        RateRestaurantViewModel vm;

        /// <summary>
        /// Builds the page.
        /// </summary>
        public RateRestaurantPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            vm = BindingContext as RateRestaurantViewModel;
            if (vm == null)
            {
                return;
            }

            vm.QuaraToAllergensLayout = QuaraToAllergensLayout;

            vm.AnswerQuestionsError += async (object o, MessageErrorEventArgs e) =>
            {
                await DisplayAlert("QuaraTo", e.Description, "OK");
            };

            vm.ConnectivityIssueMessageToUser += async (object o, MessageEventArgs e) =>
            {
                await DisplayAlert("QuaraTo", "Unable to connect to QuaraTo", "OK");
            };

            // The restaurant is fetched again when its detail page shows next, so the new review
            // and rating appear there.
            vm.RatingSubmitted += async (object o, EventArgs e) =>
            {
                if (vm.RestaurantVM != null)
                {
                    vm.RestaurantVM.RequireRefresh = true;
                }
                await DisplayAlert("QuaraTo", "Thank you for rating this restaurant!", "OK");
                await Navigation.PopAsync(true);
            };
        }

        /// <summary>
        /// Marks the tapped answer and unmarks the other answers of its question.
        /// </summary>
        void OnAnswerClicked(object sender, EventArgs e)
        {
            var tapped = (Button)sender;
            foreach (var child in ((Layout<View>)tapped.Parent).Children)
            {
                child.BackgroundColor = child == tapped ? Color.FromHex("#255980") : Color.White;
                ((Button)child).TextColor = child == tapped ? Color.White : Color.FromHex("#255980");
            }
        }
    }
}
