using System.Linq;
using AndroidHost;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// The More page: its links, and logging in and out from it.
    /// </summary>
    public class MoreTests : AppTest
    {
        /// <summary>
        /// The More entry is reached only through the side menu, and the wait for the page heading
        /// makes later taps act on the More page.
        /// </summary>
        static void ShowMore()
        {
            Screen.Tap("menu");
            Screen.Tap("More");
            Screen.WaitFor("== More ==");
        }

        [Fact]
        public void ALinkOpensItsAddress()
        {
            // SkipRegistration lets the app open past the welcome flow without anyone signed in.
            Settings.SkipRegistration = true;
            StartApp();
            ShowMore();

            Screen.Tap("Dining Tips");

            Assert.Contains("open https://redirect.quarato.example/dining-tips/", Printed);
        }

        [Fact]
        public void LogOutAfterALogInSignsOutForTheNextStart()
        {
            StartServer();
            StartApp();
            LogInThroughThePage();
            ShowMore();
            Assert.Contains("[Log out]", Screen.Lines());
            // Counts the lines printed so far, so the check below looks only at what the log out
            // printed.
            var from = Printed.Count;

            Screen.Tap("Log out");

            Screen.WaitFor("Welcome to QuaraTo");
            // On its way to the welcome page, Log out passes through the profile page.
            Assert.Contains("== Profile ==", Printed.Skip(from));
            // Log out empties the token and user name, sets the radius to 20 miles and clears the
            // search allergens.
            Assert.Equal("", Settings.BearerAccessToken);
            Assert.Equal("", Settings.LoggedInUserName);
            Assert.Equal("20 miles", Settings.RadiusSelected);
            Assert.Empty(QuaraToApp.MySearchAllergens);
            // A new start with the same preferences file must open on the welcome page again, so
            // the signed-out state has to be stored and not only held in memory.
            RestartApp();
            Screen.WaitFor("Welcome to QuaraTo");
        }

        [Fact]
        public void LogInFromTheMorePage()
        {
            StartServer();
            Settings.SkipRegistration = true;
            StartApp();
            ShowMore();
            // Nobody is signed in yet, so More offers Log in instead of Log out.
            Assert.DoesNotContain("[Log out]", Screen.Lines());

            Screen.Tap("Log in");
            LogInThroughThePage();

            ShowMore();
            Assert.Contains("[Log out]", Screen.Lines());
            Assert.DoesNotContain("[Log in]", Screen.Lines());
        }
    }
}
