using System;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;


namespace QuaraTo
{
    /// <summary>
    /// Fills the attached StackLayout with one restaurant's helpful links when its binding context
    /// arrives, laid out according to Cray.
    /// </summary>
    public class RestaurantLinksBehavior : Behavior<StackLayout>
    {
        /// <summary>
        /// Cray picks the layout: "Listing" gives compact label rows, and any other value,
        /// including null, gives tappable entries with dividers.
        /// </summary>
        public static BindableProperty CrayProperty =
            BindableProperty.Create((RestaurantLinksBehavior ctrl) => ctrl.Cray, (string) null, BindingMode.OneWay,
                null, null, null, null, null);

        public string Cray
        {
            get { return (string) GetValue(CrayProperty); }

            set { SetValue(CrayProperty, value); }
        }

        protected override void OnAttachedTo(StackLayout bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.BindingContextChanged += (sender, e) =>
            {
               
                try
                { 
                var stacklayout = (StackLayout)sender;
                var vm = ((StackLayout)sender).BindingContext as RestaurantViewModel;
                    // A recycled or rebound layout that already has children is left as it is, so
                    // links are never added twice.
                    if (stacklayout.Children.Count > 0)
                    {
                        return;
                    }

                if (vm != null && vm.Links != null && vm.Links.Count > 0)
                {
                    // The comparison is exact and case-sensitive, so only "Listing" selects the
                    // compact rows.
                    if (Cray == "Listing")
                    {
                        var stact1Listing = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, Spacing = 15 };
                        var stact2Listing = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, Spacing = 15 };
                        var stact3Listing = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, Spacing = 15 };
                        // The counter starts at 1 for the first link, so links 1-3 go to row one,
                        // 4-6 to row two and 7-9 to row three. From the tenth link on, no branch
                        // matches and the link is not shown.
                        var counterListing = 0;
                        foreach (var linkItems in vm.Links)
                        {
                            counterListing++;
                            var result = new Label { Text = linkItems.Title };
                            result.BackgroundColor = Color.Transparent;
                            result.VerticalOptions = LayoutOptions.Start;
                            result.TextColor = Color.FromHex("B81920");
                            result.FontSize = 12;

                            if (counterListing > 0 && counterListing <= 3)
                            {
                                stact1Listing.Children.Add(result);
                            }
                            else if (counterListing > 3 && counterListing <= 6)
                            {
                                stact2Listing.Children.Add(result);
                            }
                            else if (counterListing > 6 && counterListing <= 9)
                            {
                                stact3Listing.Children.Add(result);
                            }
                        }

                        // Only rows that received labels are added. For example, 4 links give two
                        // rows, holding 3 labels and 1 label.
                        if (stact1Listing.Children.Count > 0)
                        {
                            stacklayout.Children.Add(stact1Listing);
                        }
                        if (stact2Listing.Children.Count > 0)
                        {
                            stacklayout.Children.Add(stact2Listing);
                        }
                        if (stact3Listing.Children.Count > 0)
                        {
                            stacklayout.Children.Add(stact3Listing);
                        }
                    }
                    else
                    {
                        int counter = 0;
                        foreach (var linkItems in vm.Links)
                        {
                            counter++;
                            var getViewMenuUrl = new TapGestureRecognizer();
                            getViewMenuUrl.Command = vm.GetViewMenuUrlCommand;
                            // The parameter carries the restaurant, the tapped link and the page
                            // name, so the command knows which link was opened and from where.
                            getViewMenuUrl.CommandParameter = new HelpfulLinkRestaurantModel
                            { Restaurant = vm, HelpfulLink = linkItems, ReferencePage = "Detail Page" };
                            var result = new Label { Text = linkItems.Title };
                            result.BackgroundColor = Color.Transparent;
                            result.VerticalOptions = LayoutOptions.Start;
                            result.HorizontalOptions = LayoutOptions.Start;
                            result.TextColor = Color.FromHex("#B81920");
                            result.FontSize = 16;
                            var stackMainLayout = new StackLayout { Padding = 8, Spacing = 10 };
                            stackMainLayout.Children.Add(result);
                            stackMainLayout.GestureRecognizers.Add(getViewMenuUrl);
                            var stackdivider = new StackLayout
                            {
                                HeightRequest = 1,
                                BackgroundColor = Color.FromHex("#DCEDF8"),
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            stacklayout.Children.Add(stackMainLayout);
                            // A divider follows every entry except the last. For example, 3 links
                            // give entry, divider, entry, divider, entry.
                            if (counter != vm.Links.Count) { stacklayout.Children.Add(stackdivider); }
                        }
                    }
                }
                }
                catch(Exception ex)
                {
                    // Any failure while building the links is reported to both analytics and crash
                    // tracking and then swallowed, which leaves the layout partly built or empty.
                    GoogleAnalytics.Current.Tracker.SendException(ex.ToString(),false);
                    Crashes.TrackError(ex);
                }
            };
        }

       

        protected override void OnDetachingFrom(StackLayout bindable)
        {
            base.OnDetachingFrom(bindable);
        }
    }
}
