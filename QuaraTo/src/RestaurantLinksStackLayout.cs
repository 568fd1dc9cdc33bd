/*
 * Rebuilds its child views each time ItemsSource is set, reading the restaurant view model from
 * BindingContext. In Listing mode each link becomes a tappable label that runs the view model's
 * menu URL command, and labels are placed into vertical columns by their position. Other modes add
 * red labels with small bars in the restaurant border colour between them. Only an ItemsSource
 * change triggers a rebuild, so LayoutMode and BindingContext must already be set when ItemsSource
 * arrives.
 */
using System;
using System.Collections;
using System.Text;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// Builds link views from ItemsSource. When LayoutMode is "Listing", it makes up to three
    /// columns of three links each. Otherwise it makes one label per link, with a divider between
    /// them.
    /// </summary>
    public class RestaurantLinksStackLayout : StackLayout
    {
        /// <summary>
        /// Read again from BindingContext on every ItemsSource change; when the context is not a
        /// RestaurantViewModel, nothing is rebuilt and existing children stay as they were.
        /// </summary>
        private RestaurantViewModel vm;
        #region Members

        /// <summary>
        /// Has no change callback, so changing it alone does not rebuild; it is compared exactly
        /// with "Listing", and any other value, null included, selects the plain layout.
        /// </summary>
        public static BindableProperty LayoutModeProperty = BindableProperty.Create<RestaurantLinksStackLayout, string>(
            ctrl => ctrl.LayoutMode, default(string));

        /// <summary>
        /// The change callback is the only place views get built, so setting ItemsSource before a
        /// RestaurantViewModel context is present builds nothing.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create<RestaurantLinksStackLayout, IList>(
          view => view.ItemsSource, null, BindingMode.OneWay, null,
          (bindableObject, oldValue, newValue) => ((RestaurantLinksStackLayout)bindableObject).ItemsSourceChanged(),
          (bindableObject, oldValue, newValue) => ((RestaurantLinksStackLayout)bindableObject).ItemsSourceChanging()
      );

        public string LayoutMode
        {
            get { return (string)GetValue(LayoutModeProperty); }
            set { SetValue(LayoutModeProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        void ItemsSourceChanging()
        {

        }
        #endregion
        /// <summary>
        /// Starts a new line when adding the next word to the current line would pass 25
        /// characters; each word keeps a trailing space and each line ends with a newline. Example:
        /// "Order Online With " is 18 characters, adding "Delivery" gives 26, so the result is
        /// "Order Online With " then "Delivery Today ".
        /// </summary>
        private string WrapText(string titleText)
        {
            var charLimit = 25;
            var words = titleText.Split(' ');
            StringBuilder sb = new StringBuilder();
            string currentLine = "";

            foreach (var word in words)
            {
                if ((currentLine + word).Length > charLimit)
                {
                    sb.AppendLine(currentLine);
                    currentLine = "";
                }

                currentLine += string.Format("{0} ", word);
            }

            if (currentLine.Length > 0)
                sb.AppendLine(currentLine);

            return sb.ToString();
        }

        void ItemsSourceChanged()
        {
            vm = this.BindingContext as RestaurantViewModel;
            
            if(vm == null)
            {
                return;
            }

            // Clearing first keeps repeated ItemsSource sets from stacking duplicate views.
            if (Children.Count > 0)
                Children.Clear();

            try
            {
                if (LayoutMode == "Listing")
                {
                    StackLayout column1 = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 6
                    };
                    StackLayout column2 = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 6
                    };

                    StackLayout column3 = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 6
                    };
                    // The counter is incremented before use, so items 1 to 3 go to column1, 4 to 6
                    // to column2, 7 to 9 to column3, and the tenth item onward is not placed in
                    // any column.
                    var i = 0;
                    foreach (RestaurantLinksViewModel linkItem in ItemsSource)
                    {
                        i++;

                        var clickEvent = new TapGestureRecognizer();
                        // Each tap passes the restaurant, the tapped link and a fixed reference
                        // page name to the view model's command.
                        clickEvent.Command = vm.GetViewMenuUrlCommand;
                        clickEvent.CommandParameter = new HelpfulLinkRestaurantModel
                        {
                            Restaurant = vm,
                            HelpfulLink = linkItem,
                            ReferencePage = "Search Page"
                        };
                        Color linkColor = Color.FromHex(ConstValues.LINKCOLOR_LISTING_NORMAL);
                        // Preferred partner links are drawn in white instead of the normal listing
                        // link colour.
                        if (linkItem.IsPreferredPartner == true)
                        {
                            linkColor = Color.White;
                        }
                        var lbl = new Label
                        {
                            Text = (Device.Idiom == TargetIdiom.Phone) ? WrapText(linkItem.Title) : linkItem.Title,
                            BackgroundColor = Color.Transparent,
                            VerticalOptions = LayoutOptions.Start,
                            TextColor = linkColor,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                        };

                        var stackItem = new StackLayout();
                        stackItem.Orientation = StackOrientation.Horizontal;
                        // Fix for when location address is long.
                        stackItem.VerticalOptions = LayoutOptions.FillAndExpand;
                        stackItem.HorizontalOptions = LayoutOptions.Start;
                        stackItem.Padding = 3;
                        stackItem.Spacing = 5;
                        stackItem.Children.Add(lbl);


                        stackItem.GestureRecognizers.Add(clickEvent);

                        if (i > 0 && i <= 3)
                        {
                            column1.Children.Add(stackItem);
                        }
                        else if (i > 3 && i <= 6)
                        {
                            column2.Children.Add(stackItem);
                        }
                        else if (i > 6 && i <= 9)
                        {
                            column3.Children.Add(stackItem);
                        }
                    }

                    // Empty columns are left out, so four links give two columns holding three and
                    // one labels.
                    if (column1.Children.Count > 0)
                    {
                        Children.Add(column1);
                    }
                    if (column2.Children.Count > 0)
                    {
                        Children.Add(column2);
                    }
                    if (column3.Children.Count > 0)
                    {
                        Children.Add(column3);
                    }

                }
                else
                {
                    // Plain mode stacks each label directly in this layout, with no tap handling.
                    var i = 0;
                    foreach (RestaurantLinksViewModel linkItem in ItemsSource)
                    {
                        i++;

                        var lbl = new Label
                        {
                            Text = linkItem.Title,
                            BackgroundColor = Color.Transparent,
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Start,
                            TextColor = Color.FromHex("#B81920"),
                            FontSize = 16
                        };

                        var lineBar = new BoxView
                        {
                            BackgroundColor = vm.RestaurantBorderColor,
                            WidthRequest = 1,
                            HeightRequest = 1
                        };
                        Children.Add(lbl);
                        // A bar follows each label except the one whose position equals the count
                        // of vm.Links, so when ItemsSource is that same list the last label has no
                        // trailing divider.
                        if (i != vm.Links.Count)
                        {
                            Children.Add(lineBar);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
