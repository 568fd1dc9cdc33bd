using System.Linq;
using AndroidHost;
using Xamarin.Forms;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// Rating a restaurant: Rate now, the three questions, the allergens (with "Other Allergies") and submit.
    /// </summary>
    public class RateTests : AppTest
    {
        /// <summary>Signs alice in against the server stand-in, starts the app and searches Springfield.</summary>
        void StartAndSearch(bool signedIn)
        {
            // The server must be running before SignInOnServer, which logs in through its API.
            StartServer();
            if (signedIn)
            {
                SignInOnServer("alice");
            }
            // SkipRegistration lets the signed-out case reach search without going through the
            // welcome flow.
            Settings.SkipRegistration = true;
            StartApp();
            Screen.WaitFor("== Restaurant Search ==");
            SearchFor("Springfield, IL");
            // Waiting for the Lincoln Table entry makes sure the results are loaded before any
            // Rate now tap.
            Screen.WaitFor("- Lincoln Table");
        }

        /// <summary>
        /// Answers the first question with Yes and the second with Quite Knowledgeable, and leaves
        /// the comfort answer to the caller.
        /// </summary>
        static void Answer(string comfort)
        {
            Screen.WaitFor("== Rate Restaurant ==");
            Screen.Tap("Yes");
            Screen.Tap("Quite Knowledgeable");
            Screen.Tap(comfort);
        }

        [Fact]
        public void RatingFromTheDetailWithAnOtherAllergenShowsTheReviewThere()
        {
            StartAndSearch(true);
            Screen.Tap("Lincoln Table");
            // The seed gives three ratings; after the submit the detail page shows four.
            Screen.WaitFor("(3 Ratings)");
            Screen.Tap("Rate now");
            Screen.WaitFor("Other Allergies");
            Assert.Contains("101 S 5th St", Screen.Lines());

            Screen.Tap("Other Allergies");
            var lines = Screen.WaitFor("Sulfites").ToList();
            // The signed-in user's allergens start ticked, so Sulfites is the only addition.
            Assert.Equal("(x)", lines[lines.IndexOf("Peanut") - 1]);
            Assert.Equal("( )", lines[lines.IndexOf("Sulfites") - 1]);
            Screen.Tap("Sulfites");
            Screen.Tap("Done");
            Answer("Very Comfortable");
            // Reads the colour on the main loop, where the page's elements live, taking the first
            // label with that text.
            var otherColor = MainLoop.Current.Invoke(() => Labels(Application.Current.MainPage).First(l => l.Text == "Other Allergies").TextColor);
            Assert.Equal(Color.White, otherColor);
            Screen.Type("Comments", "Careful with sulfites.");
            Screen.Tap("Submit");

            Screen.WaitFor("Thank you for rating this restaurant!");
            Screen.Answer("OK");
            lines = Screen.WaitFor("Careful with sulfites.").ToList();
            Assert.Equal("== Lincoln Table ==", lines[0]);
            Assert.Contains("(4 Ratings)", lines);
            // The review lists the user's allergens followed by the added one.
            Assert.Contains("Peanut, Tree Nuts, Sulfites", lines);
        }

        [Fact]
        public void AnUnansweredQuestionIsRefusedAndNothingIsSent()
        {
            StartAndSearch(true);
            // Rate now on the results page rates r01, whose reviews are counted below.
            Screen.Tap("Rate now");
            Screen.WaitFor("== Rate Restaurant ==");
            Screen.Tap("Yes");
            // The knowledge question is left unanswered.
            Screen.Tap("Very Comfortable");
            Screen.Tap("Submit");

            Screen.WaitFor("Please provide an answer for all three questions.");
            // r01 still has only its three seeded reviews.
            Assert.Equal(3, GetJson("restaurant?id=r01")["data"]["reviews"].Count());
        }

        [Fact]
        public void RateNowSignedOutAsksToLogIn()
        {
            StartAndSearch(false);
            Screen.Tap("Rate now");

            Screen.WaitFor("You need to be logged in to rate a restaurant.");
            Screen.Answer("Login");
            Screen.WaitFor("Welcome to QuaraTo");
        }

        [Fact]
        public void EachComfortAnswerSendsItsScore()
        {
            StartAndSearch(true);
            var answers = new[] { "Extremely Comfortable", "Very Comfortable", "Somewhat Comfortable", "Somewhat Uncomfortable", "Uncomfortable Enough That I Would Choose to Eat Elsewhere" };
            // Each pass submits one review and returns to the results before the next Rate now.
            foreach (var answer in answers)
            {
                Screen.Tap("Rate now");
                Answer(answer);
                Screen.Tap("Submit");
                Screen.WaitFor("Thank you for rating this restaurant!");
                Screen.Answer("OK");
                Screen.WaitFor("- Lincoln Table");
            }

            // Skip(3) passes the seeded reviews. The new ones follow in submit order, so the five
            // comfort answers map to the scores 5 down to 1.
            var sent = GetJson("restaurant?id=r01")["data"]["reviews"].Skip(3).Select(r => (int)r["comfortabilityRating"]);
            Assert.Equal(new[] { 5, 4, 3, 2, 1 }, sent);
        }

        static System.Collections.Generic.IEnumerable<Label> Labels(Element element)
        {
            // Searches logical children by default, but only the detail of a master-detail page
            // and only the current page of a navigation page, so labels on pages that are not
            // shown are skipped.
            var children = ((IElementController)element).LogicalChildren.AsEnumerable();
            if (element is MasterDetailPage md)
            {
                children = new Element[] { md.Detail };
            }
            else if (element is NavigationPage nav)
            {
                children = new Element[] { nav.CurrentPage };
            }
            // Yields the element itself when it is a label, then recurses depth-first into the
            // chosen children.
            return (element is Label label ? new[] { label } : Enumerable.Empty<Label>()).Concat(children.SelectMany(Labels));
        }
    }
}
