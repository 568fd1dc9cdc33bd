/*
 * Fills one Android restaurant list row from its RestaurantViewModel each time the FasterViewCell
 * base calls SetupCell, using the controls that InitializeCell creates from the XAML. Most values
 * are copied once into control properties, so they match the view model only as of that call. The
 * SetBinding lines instead attach bindings that resolve against the cell's BindingContext and
 * follow later property changes the view model reports. Each tappable area gets the view model as
 * its command parameter, so a shared command can tell which restaurant was tapped.
 */
using Xamarin.Forms;

namespace QuaraTo
{
    public partial class RestaurantListingCellForAndroid : FasterViewCell
    {
        /// <summary>
        /// Builds the named controls declared in the paired XAML; SetupCell writes to them, so it
        /// must not run before this.
        /// </summary>
        protected override void InitializeCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every control is rewritten on each call whether or not isRecycled is set, so a reused
        /// row does not keep values from its previous restaurant.
        /// </summary>
        protected override void SetupCell(bool isRecycled)
        {
            // When the context is null or not a RestaurantViewModel, the cast yields null and
            // nothing is touched, so the row keeps whatever it showed before.
            var viewModel = BindingContext as RestaurantViewModel;

            if (viewModel != null)
            {
                ShowHelpImproveText.IsVisible = viewModel.ShowHelpImproveText;
                ShowHelpImproveTextLabel.TextColor = viewModel.RestaurantTextColor;
                StackLayout1.BackgroundColor = viewModel.RestaurantBorderColor;
                PrimaryGrid.BackgroundColor = viewModel.RestaurantBackgroundColor;
                RestaurantImage.Source = viewModel.RestaurantImage;
                Description.Text = viewModel.Description;
                Description.TextColor = viewModel.RestaurantTextColor;
                AddressLine1.Text = viewModel.AddressLine1;
                AddressLine1.TextColor = viewModel.RestaurantTextColor;
                AddressCity.Text = viewModel.AddressCity;
                AddressCity.TextColor = viewModel.RestaurantTextColor;
                AddressState.Text = viewModel.AddressState;
                AddressState.TextColor = viewModel.RestaurantTextColor;
                // The custom pattern only applies if the value is numeric, for example 5551234567
                // becomes "(555) 123-4567"; a string value is shown unchanged.
                PhoneToDisplay.Text = string.Format("{0:(###) ###-####}", viewModel.PhoneToDisplay);
                PhoneToDisplay.TextColor = viewModel.RestaurantTextColor;
                // Two decimals, for example 3.456 becomes "3.46 miles".
                DistanceText.Text = string.Format("{0:F2} miles", viewModel.Distance);
                DistanceText.TextColor = viewModel.RestaurantTextColor;
                // Bound rather than copied, so the frame shows or hides when ReviewCountVisibility
                // changes after setup, in step with ReviewCountLabel below.
                FrameForIOSReviewCount.SetBinding(Frame.IsVisibleProperty, "ReviewCountVisibility");
                // White only when the restaurant is a preferred partner and was also randomly
                // selected as preferred; any other case uses the darker color.
                FrameForIOSReviewCount.BackgroundColor = viewModel.IsPreferredPartner && viewModel.IsPreferredRandomSelected ? Color.FromHex("#FFFFFF") : Color.FromHex("#003663");
                // One decimal, for example 4.26 shows as "4.3".
                OverallRatingLabel.SetBinding(Label.TextProperty, new Binding("OverallRating", stringFormat: "{0:F1}"));
                OverallRatingStar1Image.SetBinding(Image.SourceProperty, "OverallRatingStar1");
                OverallRatingStar2Image.SetBinding(Image.SourceProperty, "OverallRatingStar2");
                OverallRatingStar3Image.SetBinding(Image.SourceProperty, "OverallRatingStar3");
                OverallRatingStar4Image.SetBinding(Image.SourceProperty, "OverallRatingStar4");
                OverallRatingStar5Image.SetBinding(Image.SourceProperty, "OverallRatingStar5");
                ReviewCountLabel.SetBinding(Label.IsVisibleProperty, "ReviewCountVisibility");
                // A count of 12 shows as "(12 Ratings)".
                ReviewCountLabel.SetBinding(Label.TextProperty, new Binding("ReviewCount", stringFormat: "({0} Ratings)"));
                ChainStackLayout.IsVisible = viewModel.IsChainVisible;
                ChainRatingStar1Image.SetBinding(Image.SourceProperty, "ChainRatingStar1");
                ChainRatingStar2Image.SetBinding(Image.SourceProperty, "ChainRatingStar2");
                ChainRatingStar3Image.SetBinding(Image.SourceProperty, "ChainRatingStar3");
                ChainRatingStar4Image.SetBinding(Image.SourceProperty, "ChainRatingStar4");
                ChainRatingStar5Image.SetBinding(Image.SourceProperty, "ChainRatingStar5");
                ChainRatingTextLabel.TextColor = viewModel.RestaurantTextColor;
                AllergensLayout.IsVisible = viewModel.IsAllergenListVisible;
                AllergensLayout.LayoutMode = "Listing";
                StackLayoutBigButtons1.BackgroundColor = viewModel.RestaurantBorderColor;
                StackLayoutBigButtons2.BackgroundColor = viewModel.RestaurantBackgroundColor;
                StackLayoutOpenTable.IsVisible = viewModel.IsOpenTableVisible;
                // The command receives the row's own view model, so one shared command can act on
                // the tapped restaurant.
                TapGestureRecognizerForOpenTable.Command = viewModel.GetOpenTableCommand;
                TapGestureRecognizerForOpenTable.CommandParameter = viewModel;
                OpenTableImage.Source = viewModel.OpenTableImage;
                OpenTableLabel.TextColor = viewModel.RestaurantTextColor;
                OpenTableBoxView.BackgroundColor = viewModel.RestaurantBorderColor;
                // The separator uses the same flag as its section, so it disappears together with
                // the OpenTable area.
                OpenTableBoxView.IsVisible = viewModel.IsOpenTableVisible;
                StackLayoutViewMenu.IsVisible = viewModel.HasFoodMenu;
                TapGestureRecognizerForViewMenu.Command = viewModel.GetViewMenuCommand;
                TapGestureRecognizerForViewMenu.CommandParameter = viewModel;
                ViewMenuImage.Source = viewModel.ViewMenuImage;
                ViewMenuLabel.TextColor = viewModel.RestaurantTextColor;
                ViewMenuBoxView.BackgroundColor = viewModel.RestaurantBorderColor;
                ViewMenuBoxView.IsVisible = viewModel.HasFoodMenu;
                FrameRateNow.IsVisible = viewModel.IsRateNowVisible;
                TapGestureRecognizerForRateNow.Command = viewModel.GetRateNowCommand;
                TapGestureRecognizerForRateNow.CommandParameter = viewModel;
                StackLayoutCallNow.IsVisible = viewModel.IsCallNowVisible;
                TapGestureRecognizerForCallNow.Command = viewModel.GetCallNowCommand;
                TapGestureRecognizerForCallNow.CommandParameter = viewModel;
                CallNowImage.Source = viewModel.CallNowImage;
                CallNowLabel.TextColor = viewModel.RestaurantTextColor;
                CallNowBoxView.BackgroundColor = viewModel.RestaurantBorderColor;
                CallNowBoxView.IsVisible = viewModel.IsCallNowVisible;
                StackLayoutFavorite.IsVisible = viewModel.IsFavoriteVisible;
                TapGestureRecognizerForFavorite.Command = viewModel.GetFavoriteCommand;
                TapGestureRecognizerForFavorite.CommandParameter = viewModel;
                // Bound so the favorite icon can change after a tap without SetupCell running
                // again.
                FavoriteImage.SetBinding(Image.SourceProperty, "FavoriteImage");
                FavoriteLabel.TextColor = viewModel.RestaurantTextColor;
                SpecializedMenusStackLayout.IsVisible = viewModel.IsSpecializedMenusVisible;
                SpecializedMenusStackLayout.BindingContext = viewModel;
                // The entries come from Links; the explicit BindingContext above lets the item
                // views resolve against this restaurant's view model.
                SpecializedMenusStackLayout.ItemsSource = viewModel.Links;
                IsInteractiveAllergenMenuStackLayout.IsVisible = viewModel.IsInteractiveAllergenMenuVisible;
                SpecializedMenuBoxViewStackLayoutForAIM.IsVisible = viewModel.IsSpecializedMenusVisible;
                SpecializedMenuBoxViewForAIM.BackgroundColor = viewModel.RestaurantBorderColor;
                InteractiveAllergenMenuStackLayout.IsVisible = viewModel.IsInteractiveAllergenMenuVisible;
                AIMButton.TextColor = viewModel.LinkTextColor;
                AIMButton.Command = viewModel.GetInteractiveMenuCommand;
                AIMButton.CommandParameter = viewModel;
                IsCommitmentStatementStackLayout.IsVisible = viewModel.IsCommitmentStatementVisible;
                SpecializedMenuBoxViewStackLayoutForCommitment.IsVisible = viewModel.IsSpecializedMenusVisible;
                SpecializedMenuBoxViewForCommitment.BackgroundColor = viewModel.RestaurantBorderColor;
                CommitmentStatementStackLayout.IsVisible = viewModel.IsCommitmentStatementVisible;
                CommitmentButton.TextColor = viewModel.LinkTextColor;
                CommitmentButton.Command = viewModel.GetPopupMessageCommand;
                CommitmentButton.CommandParameter = viewModel;
                // Commitment text is resolved against this row's view model, and the command again
                // receives the view model as its parameter.
                CommitmentButton.BindingContext = viewModel;
                // The closing area is shown only when the view model asks for the preferred
                // partner text.
                StackLayoutLast.IsVisible = viewModel.DisplayIsPreferredPartnerText;
            }
        }
    }
}
