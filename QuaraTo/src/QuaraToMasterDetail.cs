/*
 * Builds the app shell as a popover master-detail page. A MenuPage is the drawer, listing three
 * sections. Picking one wraps that section's page in a new NavigationPage as the detail and closes
 * the drawer. The MenuPage constructor creates the three pages once and keeps them in static
 * properties. Because of that, the shell must build its menu before it reads them to choose the
 * first detail page: search when registration is skipped, otherwise profile.
 */
using System;
using QuaraTo.Constants;
using QuaraTo.Entity;
using static QuaraTo.QuaraToApp;
using Xamarin.Forms;
namespace QuaraTo
{
    public class AEMasterDetail : MasterDetailPage
    {
        public AEMasterDetail()
        {
            // Constructing the menu fills MenuPage's static page properties. They are read below
            // and stay null until then.
            var menuPage = new MenuPage();

            menuPage.OnMenuSelect = categoryPage =>
            {
                // Each selection gets a fresh NavigationPage around the same page instance,
                // dropping any stack pushed in the previous detail.
                Detail = new NavigationPage(categoryPage);
                // Closes the drawer after a choice.
                IsPresented = false;
            };

            Master = menuPage;

            if (QuaraToAppSettings.SkipRegistration)
            {
                Detail = new NavigationPage(MenuPage.searchPage);
            }
            else {
                Detail = new NavigationPage(MenuPage.myProfilePage);
            }
            MasterBehavior = MasterBehavior.Popover;
        }
    }

    public class MenuPage : ContentPage
    {
        /// <summary>
        /// These static properties are overwritten each time a MenuPage is constructed.
        /// </summary>
        public static Page myProfilePage { get; set; }

        public static Page searchPage { get; set; }

        public static Page morePage { get; set; }

        /// <summary>
        /// Called with the chosen page. If it is unset, a selection only clears the highlight.
        /// </summary>
        public Action<Page> OnMenuSelect { get; set; }

        public MenuPage()
        {



            Title = "QuaraTo";
            Icon = "droidmenuiconwhite.png";
            Padding = new Thickness(10, 20);



            // Pages come from ViewFactory by view model type. Only the profile page gets a title
            // here.
            myProfilePage = ViewFactory.CreatePage(typeof(ProfileViewModel)) as Page;
            myProfilePage.Title = "Profile";
            searchPage = ViewFactory.CreatePage(typeof(SearchViewModel)) as Page;
            morePage = ViewFactory.CreatePage(typeof(MoreViewModel)) as Page;

            // Each PageFn reads the static property when invoked, not when the array is built.
            var pageData = new[]
            {
                new NavigationSection("My Profile", "droidprofilered", () => {return myProfilePage;}),
                new NavigationSection("Search", "droidsearchred", () => {return searchPage;}),
                new NavigationSection("More", "droidmorered", () => {return morePage;})
            };

            var listView = new ListView
            {
                ItemsSource = pageData,
                ItemTemplate = new DataTemplate(typeof(NavigationDrawerViewCell)),
                SeparatorVisibility = SeparatorVisibility.None
            };

            listView.ItemSelected += (sender, e) =>
            {
                // Clearing SelectedItem at the end raises ItemSelected again with no item. This
                // check ends that second call.
                if (listView.SelectedItem == null)
                {
                    //Selected nothing, exit
                    return;
                }

                if (OnMenuSelect != null)
                {
                    var page = ((NavigationSection)(e.SelectedItem)).PageFn();
                    OnMenuSelect(page);
                }

                // Clearing the selection lets the same row be tapped again.
                listView.SelectedItem = null;
            };

            Content = listView;

        }
    }

    /// <summary>
    /// An ImageCell subclass with no behaviour of its own.
    /// </summary>
    public class DrawerCell : ImageCell
    {
        public DrawerCell()
        {
        }
    }

    /// <summary>
    /// Row template for the drawer list. The bindings "ImageSource" and "Name" match
    /// NavigationSection's properties.
    /// </summary>
    public class NavigationDrawerViewCell : ViewCell
    {
        public NavigationDrawerViewCell()
        {
            var image = new Image
            {
                HeightRequest = 25,
                WidthRequest = 25,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            image.SetBinding(Image.SourceProperty, "ImageSource");

            var label = new Label
            {
                FontFamily = "HelveticaNeue-Medium",
                FontSize = 18,
                TextColor = Color.FromHex("#003663"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            label.SetBinding(Label.TextProperty, "Name");

            var stackLayout = new StackLayout
            {
                Spacing = 10,
                Padding = new Thickness(10, 5, 10, 5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    image,
                    label
                }
            };


            View = stackLayout;
        }
    }

    /// <summary>
    /// One drawer entry: a label, an icon name, and a function returning the page to show.
    /// </summary>
    public class NavigationSection
    {
        public string Name { get; set; }

        public string ImageSource { get; set; }

        public Func<Page> PageFn { get; set; }

        public NavigationSection(string name, string image, Func<Page> pageFn)
        {
            Name = name;
            ImageSource = image;
            PageFn = pageFn;
        }
    }
}
