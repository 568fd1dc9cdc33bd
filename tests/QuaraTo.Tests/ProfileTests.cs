using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using AndroidHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using QuaraToServer;
using SkiaSharp;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// The profile page: the signed-in profile with its rewards and restaurants, its allergens,
    /// other allergies, the edit with a picture, and the sign-in it opens when signed out.
    /// </summary>
    public class ProfileTests : AppTest
    {
        /// <summary>The names ticked on the Other Allergies page ("(x)" then the name).</summary>
        static string[] Ticked(IReadOnlyList<string> lines) => lines.Where((l, i) => i > 0 && lines[i - 1] == "(x)").ToArray();

        /// <summary>
        /// The Api client sends the bearer token set by SignInOnServer, so this is the signed-in
        /// user's profile as the server holds it.
        /// </summary>
        JToken ServerProfile() => GetJson("profile")["data"]["profile"];

        /// <summary>Waits until the server holds these allergies for alice (a tap saves in the background).</summary>
        void AssertSavedAllergies(params string[] expected)
        {
            // The comparison is order-sensitive: a newly chosen allergen is expected at the end of
            // the list, and a removed one leaves the others in place.
            WaitUntil(() => ServerProfile()["allergies"].Select(a => (string)a).SequenceEqual(expected));
            Assert.Equal(expected, ServerProfile()["allergies"].Select(a => (string)a));
        }

        [Fact]
        public void MyProfileShowsRewardsAndRestaurantsAndOpensOne()
        {
            // The share reward has no definition: its row shows the reward's name.
            StartServer().Services.GetRequiredService<Store>().Seed["rewards"].AsArray().RemoveAt(1);
            // One share and one review are recorded through the API so that the profile has two
            // reward rows to show.
            SignInOnServer("alice");
            Api.PostAsync("recognition/share", new StringContent("{\"Item\":\"https://quarato.example\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            // Marks r02 as a favourite; it should appear under Favorite Restaurants.
            Api.PostAsync("profile/addfavoriterestaurant?id=r02", null).Result.EnsureSuccessStatusCode();
            var review = "{\"accommodationRating\":4,\"comfortabilityRating\":4,\"knowledgabilityRating\":5}";
            // Reviewing r03 adds it to the rated restaurants, next to any the seed already lists.
            Api.PutAsync("review?restaurantid=r03", new StringContent(review, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

            StartApp();

            // Waits for a rated restaurant's name so the page has loaded. The lines are then cut
            // up by their section headings.
            var lines = Screen.WaitFor("Route 66 Diner").ToList();
            // Skip(2) passes the page's first two lines. The 15 points are the share's 5 plus the
            // review's 10, both listed under Rewards.
            Assert.Equal(new[] { "alice", "Alice Walker", "Points: 15", "Helpful: 0", "[Edit Profile]" }, lines.Skip(2).Take(5));
            // Each reward takes two lines, the name with its count and then its points. The share
            // row shows the bare reward name because its definition was removed from the seed.
            Assert.Equal(new[] { "share (1)", "5", "Reviewed a restaurant (1)", "10" }, lines.SkipWhile(l => l != "Rewards").Skip(1).Take(4));
            Assert.Equal("Capitol Noodle", lines.SkipWhile(l => l != "Favorite Restaurants").ElementAt(1));
            var rated = lines.SkipWhile(l => l != "Rated Restaurants").ToList();
            Assert.Contains("Lincoln Table", rated);
            Assert.Contains("Route 66 Diner", rated);
            Assert.Equal(new[] { "Peanut", "Tree Nuts", "Dairy" }, lines.SkipWhile(l => l != "My Allergies").Skip(1).Take(3));

            // Tapping a favourite opens that restaurant's detail page.
            Screen.Tap("Capitol Noodle");
            Screen.WaitFor("== Capitol Noodle ==");
        }

        [Fact]
        public void TappingATileSavesTheAllergiesAndARestartKeepsThem()
        {
            StartServer();
            SignInOnServer("alice");
            StartApp();
            // Once the Dairy tile appears, the allergen tiles have been drawn.
            Screen.WaitFor("Dairy");

            // Tapping an unchosen tile appends it to the saved list, and tapping a chosen one
            // removes it, as the two saved lists show.
            Screen.Tap("Dairy");
            AssertSavedAllergies("Peanut", "Tree Nuts", "Dairy");
            Screen.Tap("Peanut");
            AssertSavedAllergies("Tree Nuts", "Dairy");
            // After a restart the saved choice is read back, and the Other Allergies page must
            // tick exactly those two.
            RestartApp();
            Screen.WaitFor("Other Allergies");
            Screen.Tap("Other Allergies");
            Assert.Equal(new[] { "Tree Nuts", "Dairy" }, Ticked(Screen.WaitFor("Sulfites")));
        }

        [Fact]
        public void OtherAllergiesListsEveryAllergenAndSavesTheChoice()
        {
            StartServer();
            SignInOnServer("alice");
            StartApp();
            Screen.WaitFor("Other Allergies");

            Screen.Tap("Other Allergies");
            var lines = Screen.WaitFor("Sulfites");
            // Each allergen row is preceded by its "(x)" or "( )" box line, so counting the lines
            // that start with a parenthesis counts the rows: 12.
            Assert.Equal(12, lines.Count(l => l.StartsWith("(")));
            Assert.Equal(new[] { "Peanut", "Tree Nuts" }, Ticked(lines));
            // Ticking Sulfites and tapping Done saves it after the two allergens already chosen.
            // Done returns to the profile page.
            Screen.Tap("Sulfites");
            Screen.Tap("Done");

            Screen.WaitFor("Alice Walker");
            AssertSavedAllergies("Peanut", "Tree Nuts", "Sulfites");
        }

        [Fact]
        public void EditingTheNameSavesItAndABadEmailIsRefused()
        {
            StartServer();
            SignInOnServer("alice");
            // A share gives the profile a Shared row. The end of the test checks that this row
            // appears only once after the save reloads the page.
            Api.PostAsync("recognition/share", new StringContent("{\"Item\":\"https://quarato.example\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            StartApp();
            Screen.WaitFor("Edit Profile");

            Screen.Tap("Edit Profile");
            Screen.WaitFor("Zip code: 62701");
            Assert.Contains("First name: Alice", Screen.Lines());
            Assert.Contains("Email address: alice@example.org", Screen.Lines());
            // An address without "@" is refused with an alert, which must be dismissed before
            // editing again.
            Screen.Type("Email address", "alice.example.org");
            Screen.Tap("Save");
            Screen.WaitFor("! Please enter a valid Email Address.");
            Screen.Answer("OK");

            // The email is put back first, so the save below passes validation and changes only
            // the first name.
            Screen.Type("Email address", "alice@example.org");
            Screen.Type("First name", "Alicia");
            Screen.Tap("Save");

            Screen.WaitFor("! Your profile has been saved.");
            Screen.Answer("OK");
            Screen.WaitFor("Alicia Walker");
            Assert.Equal("Alicia", (string)ServerProfile()["firstName"]);
            Assert.Single(Screen.WaitFor("Shared QuaraTo with a friend (1)"), l => l.StartsWith("Shared QuaraTo"));
        }

        [Fact]
        public void APictureTakenIsResizedSavedAndServed()
        {
            // Writes a 600 by 800 PNG to a uniquely named temporary file and names it in
            // QUARATO_PHOTO, which the Take Photo step below uses as the picture.
            var photo = Path.Combine(Path.GetTempPath(), $"quarato-photo-{Guid.NewGuid():N}.png");
            using (var bitmap = new SKBitmap(600, 800))
            {
                bitmap.Erase(SKColors.Orange);
                File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            Environment.SetEnvironmentVariable("QUARATO_PHOTO", photo);
            StartServer();
            SignInOnServer("alice");
            StartApp();
            Screen.WaitFor("Edit Profile");
            Screen.Tap("Edit Profile");
            Screen.WaitFor("[Change picture]");

            // Cancelling first checks that the picture menu can be closed and opened again without
            // choosing anything.
            Screen.Tap("Change picture");
            Screen.WaitFor("[Take Photo]");
            Screen.Tap("Cancel");
            Screen.WaitFor("[Change picture]");
            Screen.Tap("Change picture");
            Screen.WaitFor("[Take Photo]");
            Screen.Tap("Take Photo");
            Screen.WaitFor("Use this picture?");
            Screen.Tap("Use");
            Screen.WaitFor("[Save]");
            Screen.Tap("Save");
            Screen.WaitFor("! Your profile has been saved.");

            var profile = ServerProfile();
            // The saved profile records that the picture came from the device.
            Assert.Equal("device", (string)profile["avatarOption"]);
            var response = Api.GetAsync("profile/avatar?username=alice").Result;
            // The PNG taken is served back as a JPEG.
            Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
            using (var served = SKBitmap.Decode(response.Content.ReadAsByteArrayAsync().Result))
            {
                // Resizing caps the longer side at 400: the 800 height becomes 400 and the 600
                // width becomes 300.
                Assert.Equal(400, Math.Max(served.Width, served.Height));
            }
            File.Delete(photo);
        }

        [Fact]
        public void SignedOutTheProfileOpensSignIn()
        {
            // Without SignInOnServer the app starts with no token, so the profile shows the
            // welcome page with Log in.
            StartServer();
            StartApp();

            Screen.WaitFor("Welcome to QuaraTo");
            Assert.Contains("[Log in]", Screen.Lines());
        }
    }
}
