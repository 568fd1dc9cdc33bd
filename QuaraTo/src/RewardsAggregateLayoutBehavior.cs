/*
 * Fills a stack layout with one row per reward aggregate whenever its binding context changes. The
 * handler empties the layout, and when the context is a list of reward aggregates it fetches
 * reward definitions from the recognition service, converts them, and builds rows pairing a
 * described name and count with the points.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
namespace QuaraTo
{
    public class RewardsAggregateLayoutBehavior 
                  : Behavior<StackLayout>
    {
        protected override void OnAttachedTo(StackLayout bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.BindingContextChanged += async (sender, e) =>
            {
                var slControl = (StackLayout)sender;
                if (slControl.Children.Count > 0)
                {
                    // Clearing before the type check means any new context, including null or a
                    // non-list value, leaves the layout empty rather than showing stale rows.
                    slControl.Children.Clear();
                }

                var rewards = slControl.BindingContext as List<RewardsAggregateViewModel>;

                if (rewards != null)
                {
                    // A fresh CancellationToken cannot be canceled, so the fetch is never cut
                    // short.
                    var rewardsJson = await Resolver.Resolve<IRecognitionService>().GetRewardsAsync(new CancellationToken());
                    var rewardDefinitions = JOjbectToDtoConverter.ConvertToRewardsData(rewardsJson);
                    // A context set again while the definitions were fetched builds the rows itself.
                    if (slControl.BindingContext != rewards)
                    {
                        return;
                    }

                    foreach (var item in rewards)
                    {
                        // The description comes from the first definition whose name equals
                        // item.Name; with no such definition, or none fetched, the name itself is shown.
                        var nameLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.White, Text = $"{rewardDefinitions?.data?.Find(x => x.name == item.Name)?.description ?? item.Name} ({item.Count})", HorizontalOptions = LayoutOptions.Start, FontAttributes = FontAttributes.Bold };
                        var pointsLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.White, Text = $"{item.Points}", HorizontalOptions = LayoutOptions.EndAndExpand };

                        // EndAndExpand on the points label pushes it to the row's right edge while
                        // the name stays at the start.
                        var row = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                        row.Children.Add(nameLabel);
                        row.Children.Add(pointsLabel);

                        slControl.Children.Add(row);
                    }
                }
            };

        } 
    }
}
