using System.Linq;
using AndroidHost;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// The setting points the app at the server stand-in.
    /// </summary>
    public class ServerTests : AppTest
    {
        [Fact]
        public void TheAppLoadsBadgesAndAllergensFromTheServer()
        {
            StartServer();
            Settings.SkipRegistration = true;

            StartApp();
            Screen.WaitFor("Mustard");
            // The badges load in the background once the app has started.
            WaitUntil(() => QuaraToApp.QuaraToBadgesAll != null);

            Assert.Equal(new[] { "Frying Dedicated", "Staff Trained", "Allergen Menu", "Gluten Free Kitchen" }, QuaraToApp.QuaraToBadgesAll.data.Select(b => b.name));
            Assert.Equal(12, QuaraToApp.QuaraToAllergensAll.data.Count);
            Assert.Contains(QuaraToApp.QuaraToAllergensAll.data, a => a.name == "Sulfites" && a.order == 999999);
        }
    }
}
