/*
 * Builds a restaurant's helpful-link views inside the attached StackLayout once that layout's
 * binding context becomes a RestaurantViewModel with links. The handler added in OnAttachedTo
 * reads LayoutMode when the context changes, not at attach time. It then either packs link titles
 * into up to three horizontal rows of three small labels, or stacks one tappable padded label per
 * link with thin divider bars between them. Each tappable label sends a HelpfulLinkRestaurantModel
 * to the view model's GetViewMenuUrlCommand. Exceptions raised while building are reported to
 * Google Analytics and App Center Crashes and do not propagate.
 */
using System;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;


namespace QuaraTo
{
    /// <summary>
    /// Fills the attached StackLayout with one restaurant's helpful links when its binding context
    /// arrives, laid out according to LayoutMode.
    /// </summary>
    public class RestaurantLinksBehavior : Behavior<StackLayout>
    {
        /// <summary>
        /// LayoutMode picks the layout: "Listing" gives compact label rows, and any other value,
        /// including null, gives tappable entries with dividers.
        /// </summary>
        public static BindableProperty LayoutModeProperty =
            BindableProperty.Create((RestaurantLinksBehavior ctrl) => ctrl.LayoutMode, null);

        public string LayoutMode
        {
            get { return (string) GetValue(LayoutModeProperty); }

            set { SetValue(LayoutModeProperty, value); }
        }

        protected override void OnAttachedTo(StackLayout bindable)
        {
            base.OnAttachedTo(bindable);
            // The handler runs on every binding context change of the layout, and it captures this
            // behavior so the current LayoutMode value is used.
            bindable.BindingContextChanged += (sender, e) =>
            {
               
                try
                { 
                var stacklayout = (StackLayout)sender;
                var vm = stacklayout.BindingContext as RestaurantViewModel;
                    // Once any child exists, later binding context changes leave the already built
                    // links untouched, even if the new context is a different restaurant.
                    if (stacklayout.Children.Count > 0)
                    {
                        return;
                    }

                // A null context, a context of another type, or null or empty Links adds nothing,
                // so a later context change can still fill the layout.
                if (vm != null && vm.Links != null && vm.Links.Count > 0)
                {
                    if (LayoutMode == "Listing")
                    {
                        var row1Listing = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, Spacing = 15 };
                        var row2Listing = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, Spacing = 15 };
                        var row3Listing = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, Spacing = 15 };
                        // The counter is 1 for the first link: links 1–3 go to the first row, 4–6
                        // to the second, 7–9 to the third, and the tenth and later links match no
                        // branch and are not shown.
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
                                row1Listing.Children.Add(result);
                            }
                            else if (counterListing > 3 && counterListing <= 6)
                            {
                                row2Listing.Children.Add(result);
                            }
                            else if (counterListing > 6 && counterListing <= 9)
                            {
                                row3Listing.Children.Add(result);
                            }
                        }

                        // Empty rows are skipped. For example, 5 links add the first row with
                        // three labels and the second with two, and no third row.
                        if (row1Listing.Children.Count > 0)
                        {
                            stacklayout.Children.Add(row1Listing);
                        }
                        if (row2Listing.Children.Count > 0)
                        {
                            stacklayout.Children.Add(row2Listing);
                        }
                        if (row3Listing.Children.Count > 0)
                        {
                            stacklayout.Children.Add(row3Listing);
                        }
                    }
                    else
                    {
                        // Tracks the 1-based position of each link so the divider can be left out
                        // after the last one.
                        int counter = 0;
                        foreach (var linkItems in vm.Links)
                        {
                            counter++;
                            var getViewMenuUrl = new TapGestureRecognizer();
                            getViewMenuUrl.Command = vm.GetViewMenuUrlCommand;
                            // The parameter carries the view model, the tapped link and the
                            // reference page name "Detail Page", so the command can tell which
                            // link was chosen and from where.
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
                            // The tap recognizer sits on the padded container, so taps in the
                            // padding around the label also run the command.
                            stackMainLayout.GestureRecognizers.Add(getViewMenuUrl);
                            var stackdivider = new StackLayout
                            {
                                HeightRequest = 1,
                                BackgroundColor = Color.FromHex("#DCEDF8"),
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            stacklayout.Children.Add(stackMainLayout);
                            // With 3 links this adds entry, divider, entry, divider, entry, giving
                            // two dividers.
                            if (counter != vm.Links.Count) { stacklayout.Children.Add(stackdivider); }
                        }
                    }
                }
                }
                catch(Exception ex)
                {
                    // The exception text is sent as non-fatal, and the same exception is also
                    // recorded with App Center.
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
