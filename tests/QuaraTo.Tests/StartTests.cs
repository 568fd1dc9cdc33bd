/*
 * Checks the Android start and the drawer menu, with no server running. Without SkipRegistration
 * the first page printed is Profile with the menu button; with it, Search. The menu's items switch
 * between the three pages.
 */
using System.Linq;
using AndroidHost;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// The Android start (MainActivity on the host stand-in) and the drawer menu.
    /// </summary>
    public class StartTests : AppTest
    {
        [Fact]
        public void StartShowsTheProfilePageWithTheMenu()
        {
            StartApp();

            // Lines printed before the first page header are skipped.
            var first = Printed.SkipWhile(l => l.StartsWith("== ") == false).ToList();
            Assert.Equal("== Profile ==", first[0]);
            Assert.Equal("[menu]", first[1]);
        }

        [Fact]
        public void AfterASkipOrLoginTheFirstPageIsSearch()
        {
            Settings.SkipRegistration = true;

            StartApp();

            var lines = Screen.Lines();
            Assert.Equal("== Restaurant Search ==", lines[0]);
            Assert.Contains("[Search]", lines);
        }

        [Fact]
        public void TheMenuSwitchesPages()
        {
            Settings.SkipRegistration = true;
            StartApp();

            Screen.Tap("menu");
            // Opening the menu lists its three items as "- " lines.
            Assert.Equal(new[] { "- My Profile", "- Search", "- More" }, Screen.Lines().Where(l => l.StartsWith("- ")));
            Screen.Tap("More");
            Screen.WaitFor("== More ==");
            Screen.Tap("menu");
            Screen.Tap("My Profile");
            Screen.WaitFor("== Profile ==");
            Screen.Tap("menu");
            Screen.Tap("Search");
            Screen.WaitFor("== Restaurant Search ==");
        }
    }
}
