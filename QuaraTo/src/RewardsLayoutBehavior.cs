/*
 * Rebuilds the attached StackLayout whenever its binding context changes, clearing old rows and
 * adding one row per rewards tier with the tier name at the left and its points at the right, both
 * in white.
 */
using Xamarin.Forms;
using System.Collections.Generic;

namespace QuaraTo
{
    public class RewardsLayoutBehavior : Behavior<StackLayout>
    {
        protected override void OnAttachedTo(StackLayout bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.BindingContextChanged += async (sender, e) =>
            {
                var stackLayout = (StackLayout)sender;

                if (stackLayout.Children.Count > 0)
                {
                    stackLayout.Children.Clear();
                }

                // Only a context of exactly List<RewardsViewModel> matches; any other type gives
                // null and leaves the layout empty.
                var tierRows = stackLayout.BindingContext as List<RewardsViewModel>;
                if (tierRows != null)
                {
                    foreach (RewardsViewModel tier in tierRows)
                    {
                        var tierNameLabel = new Label { TextColor = Color.White, Text = tier.Name, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
                        // EndAndExpand takes the spare width and pushes the points to the right
                        // edge.
                        var tierPointsLabel = new Label { TextColor = Color.White, Text = $"{tier.Points}", HorizontalOptions = LayoutOptions.EndAndExpand };
                        var tierRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { tierNameLabel, tierPointsLabel } };
                        stackLayout.Children.Add(tierRow);
                    }
                }
            };
        }
    }
}
