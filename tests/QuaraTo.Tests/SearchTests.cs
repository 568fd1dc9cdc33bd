/*
 * Drives the search page, the results, a restaurant's detail page and the favourites through the
 * running app against a local server, reading back both the printed screen lines and the live view
 * models and static QuaraToApp state. Most tests start the server, set Settings values that the
 * app reads on start, then start the app and act through Screen taps and typing. StartOnSearch has
 * to finish before any screen step, since it returns only once the allergen tiles have rendered.
 * UI objects are read through MainLoop.Current.Invoke so they are touched on the UI loop. The last
 * few tests call view-model, validation and converter methods directly and start nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using Microsoft.Extensions.DependencyInjection;
using QuaraToServer;
using Xamarin.Forms;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// The search page, the results list, a restaurant's detail, its actions, the
    /// favourites and the kept search allergens; and the rules they rest on.
    /// </summary>
    public class SearchTests : AppTest
    {
        /// <summary>Starts the server and the app past the sign-in page, on the search page.</summary>
        void StartOnSearch(string user = null)
        {
            // The server comes up first so it is already answering when the app starts and begins
            // loading its data.
            StartServer();
            // Skipping registration sends the app past the landing page, so it opens on the search
            // page.
            Settings.SkipRegistration = true;
            // A named user gets a session on the server before the app starts; a null user leaves
            // the app signed out, which the signed-out favourite test depends on.
            if (user != null)
            {
                SignInOnServer(user);
            }
            StartApp();
            // Mustard is the eleventh of the twelve tiles, so seeing it means the tile grid has
            // rendered.
            Screen.WaitFor("Mustard");
        }

        /// <summary>
        /// Result rows are the printed lines that begin with "- "; the drawer's items print the
        /// same way, so this only gives rows while the menu is closed.
        /// </summary>
        static List<string> Rows() => Screen.Lines().Where(l => l.StartsWith("- ")).ToList();

        /// <summary>The page on top of the drawer's detail stack.</summary>
        static Page Shown() => MainLoop.Current.Invoke(() => ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage);

        /// <summary>
        /// Settings.RadiusSelected is set before StartOnSearch, so it must show in the radius line
        /// of the freshly started page.
        /// </summary>
        [Fact]
        public void SearchByTypedPlaceShowsTheResults()
        {
            Settings.RadiusSelected = "10 miles";
            StartOnSearch();

            var lines = Screen.Lines();
            // The twelve lines after the section heading are the tiles in their display order.
            var tiles = lines.SkipWhile(l => l != "Allergens & Intolerances").Skip(1).Take(12);
            Assert.Equal(new[] { "Peanut", "Tree Nuts", "Dairy", "Eggs", "Wheat", "Gluten", "Soy", "Fish", "Shellfish", "Sesame", "Mustard", "Other Allergies" }, tiles);
            Assert.Contains("Radius: 10 miles", lines);
            Assert.Contains("Search term (optional): ", lines);
            Assert.Contains("Type Location Here: ", lines);
            Screen.Tap("Gluten");
            // Tapping a tile adds it to the static search list, and this is asserted without any
            // wait.
            Assert.Equal(new[] { "Gluten" }, QuaraToApp.MySearchAllergens);

            SearchFor("Springfield, IL");

            Screen.WaitFor("Lincoln Table");
            var row = Assert.Single(Rows());
            // StartsWith is used because the row carries more fields after the rating count; the
            // fields are joined by " | ", with distance and rating near the end.
            Assert.StartsWith("- Lincoln Table | 101 S 5th St | Springfield | ,  | IL | (217) 555-1000 | 1.20 miles | 4.5 | (3 Ratings)", row);
        }

        [Fact]
        public void SearchWithNoPlaceUsesTheCurrentPosition()
        {
            // The current position is supplied through this variable as latitude,longitude text,
            // so a search with an empty location field still has a place to search around.
            Environment.SetEnvironmentVariable("QUARATO_GPS_POSITION", "41.88,-87.63");
            StartOnSearch();

            Screen.Tap("Search");

            Screen.WaitFor("Loop Bistro");
            // Four restaurants come back around that position.
            Assert.Equal(4, Rows().Count);
        }

        [Fact]
        public void SearchWithNoPlaceAndNoPositionAsksForALocation()
        {
            StartOnSearch();

            Screen.Tap("Search");

            // A line starting with "! " is an alert on screen; Screen.Alert holds its title and
            // message joined by a colon.
            Screen.WaitFor("! Please provide a restaurant location.");
            Assert.Equal("QuaraTo: Please provide a restaurant location.", Screen.Alert);
        }

        [Fact]
        public void TheNextPageLoadsAsTheLastRowsComeOnScreen()
        {
            // The seed holds 5 Springfield restaurants: 25 more, each a little farther away, make
            // a second page. The server's Store is reached through its services.
            var store = StartServer().Services.GetRequiredService<Store>();
            // Each copy of r03 gets a new id, a padded number in its description and a latitude
            // that grows by 0.001 per copy, so i = 1 gives "Extra 01" at 39.901 and i = 25 gives
            // "Extra 25" at 39.925, each a little farther away; the padding keeps "Extra 01" from
            // also matching "Extra 10".
            for (var i = 1; i <= 25; i++)
            {
                // DeepClone makes an independent node, so the edits below leave the seeded r03
                // unchanged.
                var copy = store.Restaurant("r03").DeepClone().AsObject();
                copy["_id"] = "x" + i;
                copy["description"] = "Extra " + i.ToString("00");
                copy["address"]["latitude"] = 39.9 + i * 0.001;
                // The copies go into the running server's Store before the app searches, so the
                // search sees all 30 restaurants.
                store.Restaurants.Add(copy);
            }
            // StartOnSearch is not used here because the server is already running to reach its
            // Store.
            Settings.SkipRegistration = true;
            StartApp();
            SearchFor("Springfield, IL");
            Screen.WaitFor("Extra 01");

            // The first page holds Extra 01-20; Extra 21-25 come once rows 21-25 are on screen.
            Assert.Equal(25, ((RestaurantListingViewModel2)Shown().BindingContext).Restaurants.Count);
            // Three scrolls bring the rows near the end of the first page on screen, which
            // triggers loading of the next page.
            Screen.Scroll();
            Screen.Scroll();
            Screen.Scroll();
            Screen.WaitFor("- Extra 25");
        }

        [Fact]
        public void ASortChangeReloadsFromTheFirstPage()
        {
            // By default the rows come nearest first, so Lincoln Table leads.
            StartOnSearch();
            SearchFor("Springfield, IL");
            Screen.WaitFor("Sangamon Grill");
            Assert.StartsWith("- Lincoln Table", Rows()[0]);

            // Tapping the Name sort reloads the list in name order.
            Screen.Tap("Name");

            Screen.WaitFor("- Capitol Noodle");
            // Each row is cut down to its name: Substring drops the "- " prefix and everything
            // from the first " |", e.g. "- Capitol Noodle | 12 ..." gives "Capitol Noodle".
            Assert.Equal(new[] { "Capitol Noodle", "Lincoln Table", "Prairie Oven", "Route 66 Diner", "Sangamon Grill" }, Rows().Select(r => r.Substring(2, r.IndexOf(" |") - 2)));
            // Back from the results must return to the search page rather than close the Android
            // activity, which IsFinishing confirms.
            Screen.Back();
            Screen.WaitFor("== Restaurant Search ==");
            Assert.False(Launcher.Activity.IsFinishing);
        }

        [Fact]
        public void TheDetailShowsTheRestaurant()
        {
            StartOnSearch();
            SearchFor("62701");
            Screen.WaitFor("Lincoln Table");

            Screen.Tap("Lincoln Table");

            // Header first, then name, address, phone digits, rating and rating count in that
            // order.
            var lines = Screen.WaitFor("== Lincoln Table ==").ToList();
            Assert.Equal(new[] { "Lincoln Table", "101 S 5th St Springfield, IL 62701", "2175551000", "4.5", "(3 Ratings)" }, lines.Skip(1).Take(5));
            // The allergy-friendly section lists each allergen followed by its score.
            Assert.Equal(new[] { "Gluten", "4.3", "Peanut", "4.7", "Tree Nuts", "4.7" }, lines.SkipWhile(l => l != "Allergy-friendly for").Skip(1).Take(6));
            Assert.Equal(new[] { "Allergen Menu", "Badges", "Frying Dedicated", "Staff Trained", "Reviews", "bob" }, lines.SkipWhile(l => l != "Helpful links").Skip(1).Take(6));
            // The last line ending in "More..." is the truncated long comment.
            Assert.Contains("We came here", lines.Last(l => l.Contains("More...")));
            var page = (RestaurantDetailPage)Shown();
            // The map control is found by name on the UI loop, because page elements are read
            // there.
            var pin = MainLoop.Current.Invoke(() => page.FindByName<CustomMap>("MyMap").RestaurantPin);
            // Position and label are compared together as one tuple.
            Assert.Equal((39.799, -89.649, "Lincoln Table"), (pin.Position.Latitude, pin.Position.Longitude, pin.Label));
        }

        [Fact]
        public void CallOpensThePhoneAddressAndABadgeItsPopup()
        {
            StartOnSearch();
            SearchFor("62701");
            Screen.WaitFor("Lincoln Table");
            Screen.Tap("Lincoln Table");
            Screen.WaitFor("== Lincoln Table ==");

            // Tapping Call prints the tel: URI with the phone digits to the output log.
            Screen.Tap("Call");
            Assert.Contains("open tel:2175551000", Printed);

            // Tapping a badge shows its description in a popup.
            Screen.Tap("Frying Dedicated");
            Screen.WaitFor("Has a dedicated allergen safe fryer");
        }

        [Fact]
        public void TheCommitmentButtonShowsTheCommitmentBesideAPromo()
        {
            StartOnSearch();
            SearchFor("62701");
            Screen.WaitFor("Capitol Noodle");
            Screen.Tap("Capitol Noodle");
            var lines = Screen.WaitFor("== Capitol Noodle ==").ToList();
            // The line right after "Take-out available" is its description.
            Assert.Equal("Order take-out by phone.", lines[lines.IndexOf("Take-out available") + 1]);

            Screen.Tap("Our Allergy Commitment");
            // The commitment text comes up as an alert.
            Screen.WaitFor("! Every noodle dish is made to order.");
        }

        [Fact]
        public void FavouriteSignedOutAsksToLogIn()
        {
            StartOnSearch();
            SearchFor("62701");
            Screen.WaitFor("Lincoln Table");

            // This is the first row's favourite button, tapped while signed out.
            Screen.Tap("Favorite");

            Screen.WaitFor("! You need to be logged in to save a favorite restaurant.");
            Screen.Answer("Login");
            Screen.WaitFor("[Log in]");
        }

        [Fact]
        public void FavouriteSignedInIsSavedOnTheServer()
        {
            // Signed in before start, so the favourite goes to the server.
            StartOnSearch("alice");
            SearchFor("62701");
            Screen.WaitFor("Lincoln Table");

            // The first row's view model is held before tapping so its image name can be polled.
            var restaurant = ((RestaurantListingViewModel2)Shown().BindingContext).Restaurants[0];

            Screen.Tap("Favorite");
            // The image switches to the filled icon once the favourite is saved, and the profile
            // then lists r01; a second tap turns it back and empties the list.
            WaitUntil(() => restaurant.FavoriteImage == "favorite3icon256filledwhite");
            Assert.Contains("r01", QuaraToApp.AEUserProfile.data.profile.favoriteRestaurants);
            Screen.Tap("Favorite");
            WaitUntil(() => restaurant.FavoriteImage == "favorite3icon256white");
            Assert.Empty(QuaraToApp.AEUserProfile.data.profile.favoriteRestaurants);
        }

        [Fact]
        public void SearchAllergensSurviveASleepAndARestart()
        {
            StartOnSearch();
            // Tapping Soy twice removes it again, leaving only Fish.
            Screen.Tap("Soy");
            Screen.Tap("Fish");
            Screen.Tap("Soy");
            Assert.Equal(new[] { "Fish" }, QuaraToApp.MySearchAllergens);

            // Sleep then restart checks that the list is kept across both.
            Screen.Sleep();
            RestartApp();

            Screen.WaitFor("Mustard");
            Assert.Equal(new[] { "Fish" }, QuaraToApp.MySearchAllergens);
        }

        [Fact]
        public void ASignedInUsersSearchAllergensSurviveARestartOnce()
        {
            StartOnSearch("alice");
            // The signed-in user's profile brings two allergens, so the count of 2 means the
            // profile has loaded.
            WaitUntil(() => QuaraToApp.MySearchAllergens.Count == 2);
            Screen.Sleep();
            RestartApp();

            Screen.WaitFor("Mustard");
            // The badges load once the profile has loaded at start.
            WaitUntil(() => QuaraToApp.QuaraToBadgesAll != null);
            // After the restart the same two allergens come back in this order.
            Assert.Equal(new[] { "Peanut", "Tree Nuts" }, QuaraToApp.MySearchAllergens);
        }

        [Fact]
        public void TheAllergenTilesFillRowsOfThreeForAnyCount()
        {
            StartOnSearch();
            // Each pair is a tile count and the expected child count of each row the layout
            // builds.
            foreach (var (count, rows) in new[] { (8, new[] { 3, 3, 2 }), (12, new[] { 3, 3, 3, 4 }), (13, new[] { 3, 3, 3, 4 }) })
            {
                // The views are built on the UI loop, and Wait blocks there until the layout setup
                // task ends.
                var laidOut = MainLoop.Current.Invoke(() =>
                {
                    var vm = new RegisterUserViewModel { AEAllergens2 = Enumerable.Range(1, count).Select(i => new AllergenDetailViewModel { AllergenName = "A" + i, AllowClickable = true }).ToList() };
                    var layout = new StackLayout();
                    CommonProfileBindings.SetupAllergenLayout(vm, layout, true).Wait();
                    return layout.Children.Select(r => ((StackLayout)r).Children.Count).ToArray();
                });
                Assert.Equal(rows, laidOut);
            }
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData(-23.9, false)]
        [InlineData(-24.1, true)]
        public void SearchAllergensResetAfter24Hours(double? hoursAgo, bool reset)
        {
            // A null last time resets; 23.9 hours ago does not; 24.1 hours ago does, so the cut
            // sits at 24 hours.
            Assert.Equal(reset, SearchViewModel.ShouldResetSearchAllergens(hoursAgo == null ? null : DateTime.UtcNow.AddHours(hoursAgo.Value)));
        }

        [Fact]
        public void SetupDerivesTheFlagsAndStarsFromTheData()
        {
            // Setup runs against a fresh app settings object.
            QuaraToApp.QuaraToAppSettings = new AEAppSettings();
            // No rating, an empty phone and an empty list of comments give the no-rating flags and
            // no call button.
            var unrated = new RestaurantViewModel { Phone = "", Reviews = new List<RestaurantReviewViewModel>(), OpenTable = new OpenTableDetailsViewModel() };
            unrated.Setup();
            Assert.True(unrated.FirstToReviewVisibility);
            Assert.False(unrated.ReviewCountVisibility);
            Assert.True(unrated.FirstToReviewInDetailVisibility);
            Assert.False(unrated.IsCallNowVisible);
            Assert.False(unrated.IsOpenTableVisible);
            Assert.Equal("iam", unrated.IAMImage);

            // With 2.5 the stars read full, full, half, empty, empty; with a chain rating of 4.75
            // the fifth chain star already shows full.
            var rated = new RestaurantViewModel { OverallRating = 2.5, ChainRating = 4.75, Phone = "2175551000", IsPreferredPartner = true };
            rated.Setup();
            Assert.False(rated.FirstToReviewVisibility);
            Assert.True(rated.ReviewCountVisibility);
            Assert.False(rated.FirstToReviewInDetailVisibility);
            Assert.True(rated.IsCallNowVisible);
            Assert.True(rated.IsChainVisible);
            Assert.Equal("iampreferred", rated.IAMImage);
            Assert.Equal(new[] { "redstarfull", "redstarfull", "redstarhalf", "emptystarfull", "emptystarfull" },
                new[] { rated.OverallRatingStar1, rated.OverallRatingStar2, rated.OverallRatingStar3, rated.OverallRatingStar4, rated.OverallRatingStar5 });
            Assert.Equal("redstarfull", rated.ChainRatingStar5);

            // Four links are set up, then one: the second Setup must clear the display flags the
            // first one set, leaving only the first on.
            rated.AdvancedLinks = Enumerable.Range(1, 4).Select(i => new RestaurantLinksViewModel { Title = "Menu " + i, Url = "https://menus.example/" + i }).ToList();
            rated.Setup();
            rated.AdvancedLinks = rated.AdvancedLinks.Take(1).ToList();
            rated.Setup();
            Assert.Equal(new[] { true, false, false, false, false }, new[] { rated.Advanced1Display, rated.Advanced2Display, rated.Advanced3Display, rated.Advanced4Display, rated.Advanced5Display });
        }

        [Fact]
        public void TheConvertersTakeAFailedCall()
        {
            // A null input, as from a failed call, gives null from these converters, while the
            // profile converter still returns an object whose allergens list is null.
            Assert.Null(DtoToModelConverter.ConvertToRestaurant(null));
            Assert.Null(JOjbectToDtoConverter.ConvertToSingleRestaurant(null));
            Assert.Null(JOjbectToDtoConverter.ConvertToProfile(null));
            var profile = DtoToModelConverter.ConvertToUserProfileViewModel(null);
            Assert.Null(profile.AllergensList);
        }
    }
}
