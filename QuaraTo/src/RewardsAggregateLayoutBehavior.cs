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
                    slControl.Children.Clear();
                }

                // Any context that is not a List<RewardsAggregateViewModel> leaves the container
                // empty, since the old rows were already cleared above.
                var vm = ((StackLayout)sender).BindingContext as List<RewardsAggregateViewModel>;

                if (vm != null)
                {
                    // Definitions are fetched again on every context change, and a new
                    // CancellationToken can never be cancelled.
                    var s = await Resolver.Resolve<IRecognitionService>().GetRewardsAsync(new CancellationToken());
                    var RewardsData = JOjbectToDtoConverter.ConvertToRewardsData(s);
                    // A context set again while the definitions were fetched builds the rows itself.
                    if (slControl.BindingContext != vm)
                    {
                        return;
                    }

                    foreach (var item in vm)
                    {
                        // The description comes from the first definition whose name equals
                        // item.Name; with no such definition, or none fetched, the name itself is shown.
                        var lb = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.White, Text = $"{RewardsData?.data?.Find(x => x.name == item.Name)?.description ?? item.Name} ({item.Count})", HorizontalOptions = LayoutOptions.Start, FontAttributes = FontAttributes.Bold };
                        // EndAndExpand pushes the points to the row's right edge.
                        var lb2 = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.White, Text = $"{item.Points}", HorizontalOptions = LayoutOptions.EndAndExpand };

                        var sl = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                        sl.Children.Add(lb);
                        sl.Children.Add(lb2);

                        slControl.Children.Add(sl);
                    }
                }
            };

        } 
    }
}
