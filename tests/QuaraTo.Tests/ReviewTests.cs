using System.Linq;
using AndroidHost;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// The reviews on a restaurant's detail page (Lincoln Table: alice's long comment and
    /// two reviews by bob): see more, helpful, report, follow, the signed-out warning and the
    /// reviewer's profile.
    /// </summary>
    public class ReviewTests : AppTest
    {
        /// <summary>Starts the server and the app; signed in as alice through the sign-in page, or signed out past it.</summary>
        void Start(bool signedIn)
        {
            StartServer();
            Settings.SkipRegistration = !signedIn;
            StartApp();
            if (signedIn)
            {
                LogInThroughThePage();
            }
        }

        /// <summary>Searches Springfield, IL and opens Lincoln Table's detail page.</summary>
        static void OpenLincolnTable()
        {
            Screen.WaitFor("[Search]");
            SearchFor("Springfield, IL");
            Screen.WaitFor("Lincoln Table");
            Screen.Tap("Lincoln Table");
            Screen.WaitFor("Second visit: still careful with my order.");
        }

        /// <summary>Waits until exactly count lines on screen read line.</summary>
        static void WaitForCount(string line, int count) => WaitUntil(() => Screen.Lines().Count(l => l == line) == count);

        [Fact]
        public void SeeMoreShowsTheLongCommentWhole()
        {
            Start(false);
            OpenLincolnTable();

            Screen.Tap(Screen.Lines().Single(l => l.EndsWith("More...")));

            var lines = Screen.WaitFor("I recommend it to any family managing food allergies.");
            Assert.DoesNotContain(lines, l => l.Contains("More..."));
        }

        [Fact]
        public void HelpfulMarksTheReviewAndTheServerKeepsIt()
        {
            Start(true);
            OpenLincolnTable();

            Screen.Tap("Give Thanks");
            Screen.WaitFor("Thanked");
            RestartApp();
            OpenLincolnTable();
            WaitForCount("Thanked", 1);
            Screen.Tap("Thanked");

            WaitForCount("Give Thanks", 2);
        }

        [Fact]
        public void ReportFlagsTheReviewAndAgainUnflagsIt()
        {
            Start(true);
            OpenLincolnTable();

            Screen.Tap("Report");
            Screen.WaitFor("Reported");
            RestartApp();
            OpenLincolnTable();
            WaitForCount("Reported", 1);
            Screen.Tap("Reported");

            WaitForCount("Report", 2);
        }

        [Fact]
        public void FollowChangesEveryReviewByTheReviewer()
        {
            Start(true);
            OpenLincolnTable();
            WaitForCount("Follow", 2);

            Screen.Tap("Follow");
            WaitForCount("Following", 2);
            RestartApp();
            OpenLincolnTable();
            WaitForCount("Following", 2);
            Screen.Tap("Following");

            WaitForCount("Follow", 2);
        }

        [Fact]
        public void SignedOutHelpfulAsksToLogInAndSendsNothing()
        {
            Start(false);
            OpenLincolnTable();

            Screen.Tap("Give Thanks");

            Screen.WaitFor("You need to be logged in to mark a review helpful.");
            Screen.Answer("Login");
            Screen.WaitFor("[Log in]");
        }

        [Fact]
        public void TappingTheReviewerOpensTheirProfileReadOnly()
        {
            Start(false);
            OpenLincolnTable();

            Screen.Tap("bob");

            var lines = Screen.WaitFor("Bob Stone");
            Assert.Equal(new[] { "bob", "Bob Stone" }, lines.Skip(1).Take(2));
            Assert.DoesNotContain("[Edit Profile]", lines);
        }
    }
}
