/*
 * Covers the first-start sign-in choices: skip, log in, register, forgot password and the social
 * providers. Most tests start the local server, while some start only the app, so that calls get
 * no answer and the app's own fallback messages show. Social identities are passed in through
 * environment variables as comma-separated values before StartApp. Success is read from
 * Settings.BearerAccessToken, which stays empty while signed out, and from the profile held in
 * QuaraToApp; alerts show as lines beginning with "! ".
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using AndroidHost;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// Sign-in from the first start: the landing page, skip, log in, register, forgot password,
    /// Facebook, Twitter and Apple.
    /// </summary>
    public class SignInTests : AppTest
    {
        /// <summary>
        /// Copies the Printed log while holding its lock, so the caller searches a snapshot rather
        /// than the list the app is still adding to.
        /// </summary>
        string[] Shown()
        {
            lock (Printed)
            {
                return Printed.ToArray();
            }
        }

        void Open(string choice)
        {
            // The landing page has to be on screen before one of its choices can be tapped.
            Screen.WaitFor("Welcome to QuaraTo");
            Screen.Tap(choice);
        }

        /// <summary>Opens Register from the landing page and fills in its form; a null leaves that field empty.</summary>
        void FillInTheRegisterForm(string username, string password, string firstName, string lastName, string emailAddress)
        {
            Open("Register");
            // Zip code is the form's last field, so seeing it means the form has rendered.
            Screen.WaitFor("Zip code:");
            Screen.Type("Username", username);
            Screen.Type("Password", password);
            Screen.Type("First name", firstName);
            Screen.Type("Last name", lastName);
            Screen.Type("Email address", emailAddress);
        }

        [Fact]
        public void SkipShowsSearchAndTheNextStartOpensOnSearch()
        {
            // Skipping needs no server.
            StartApp();
            Open("Skip");

            Screen.WaitFor("== Restaurant Search ==");
            // Skip stores SkipRegistration, so after a restart the first page header printed is
            // the search page's.
            Assert.True(Settings.SkipRegistration);
            RestartApp();
            Assert.Equal("== Restaurant Search ==", Screen.WaitFor("== ")[0]);
        }

        [Fact]
        public void LogInStoresTheTokenAndShowsSearch()
        {
            StartServer();
            StartApp();
            LogInThroughThePage();

            // The token must be non-empty and be the same in Settings and in the app settings.
            Assert.NotEqual("", Settings.BearerAccessToken);
            Assert.Equal(Settings.BearerAccessToken, QuaraToApp.QuaraToAppSettings.BearerAccessToken);
            Assert.Equal("alice", QuaraToApp.AEUserProfile.data.account.username);
            Assert.DoesNotContain("Welcome to QuaraTo", Screen.Lines());
        }

        [Fact]
        public void AWrongPasswordShowsTheServersErrorAndStays()
        {
            StartServer();
            StartApp();
            Open("Log in");
            Screen.Type("Username", "alice");
            Screen.Type("Password", "wrong");
            Screen.Tap("Log in");

            // A wrong password shows the server's message, keeps the typed username and leaves the
            // token empty.
            Screen.WaitFor("! The user name or password is incorrect.");
            Screen.Answer("OK");
            Assert.Contains("Username: alice", Screen.Lines());
            Assert.Equal("", Settings.BearerAccessToken);
        }

        [Fact]
        public void RegisterSignsInSavesTheAllergensAndShowsSearch()
        {
            StartServer();
            StartApp();
            FillInTheRegisterForm("dave", "dave-pass1", "Dave", "Moss", "dave@example.org");
            Screen.Type("Zip code", "62701");
            Screen.WaitFor("Other Allergies");
            // Peanut is picked from the tiles and Sulfites from the Other Allergies list, then
            // Done returns to the form.
            Screen.Tap("Peanut");
            Screen.Tap("Other Allergies");
            Screen.WaitFor("Sulfites");
            Screen.Tap("Sulfites");
            Screen.Tap("Done");
            Screen.WaitFor("[Register]");
            Screen.Tap("Register");

            Screen.WaitFor("== Restaurant Search ==");
            Assert.NotEqual("", Settings.BearerAccessToken);
            Assert.Equal("dave", QuaraToApp.AEUserProfile.data.account.username);
            // OrderBy makes the check independent of the order in which the allergies were saved.
            Assert.Equal(new[] { "Peanut", "Sulfites" }, QuaraToApp.AEUserProfile.data.profile.allergies.OrderBy(a => a));
        }

        [Fact]
        public void AnInvalidFormNamesEachInvalidFieldAndSendsNothing()
        {
            StartServer();
            StartApp();
            // The password is too short, the last name is empty, the email has no @ and the zip
            // has three digits: four bad fields.
            FillInTheRegisterForm("dave", "short", "Dave", null, "dave.example.org");
            Screen.Type("Zip code", "627");
            Screen.Tap("Register");

            Screen.WaitFor("! Please enter a Password of at least");
            var alert = Screen.Alert;
            // One line per bad field gives four lines; the username and first name are valid.
            Assert.Equal(4, alert.Split('\n').Length);
            Assert.Contains("Last Name", alert);
            Assert.Contains("Email Address", alert);
            Assert.Contains("Zip Code", alert);
            Screen.Answer("OK");
            Screen.WaitFor("Username: dave");
            Assert.Equal("", Settings.BearerAccessToken);
        }

        [Fact]
        public void ATakenUsernameShowsTheServersMessageAndChangesNothing()
        {
            StartServer();
            StartApp();
            // The username is already taken on the server.
            FillInTheRegisterForm("bob", "bob-pass1", "Robert", "Stone", "robert@example.org");
            Screen.WaitFor("Peanut");
            Screen.Tap("Peanut");
            Screen.Tap("Register");

            Screen.WaitFor("! That user name is taken.");
            Screen.Answer("OK");
            Screen.WaitFor("Username: bob");
            Assert.Equal("", Settings.BearerAccessToken);
            // Signing in as that user shows the stored profile unchanged: first name Bob and
            // allergies Gluten only, not the Peanut picked on the form.
            SignInOnServer("bob");
            var bob = GetJson("profile")["data"]["profile"];
            Assert.Equal("Bob", (string)bob["firstName"]);
            Assert.Equal(new[] { "Gluten" }, bob["allergies"].Select(a => (string)a));
        }

        [Fact]
        public void ForgotPasswordSendsTheRecoverCall()
        {
            StartServer();
            StartApp();
            Open("Log in");
            Screen.Tap("Forgot password");
            Screen.Type("Email address", "alice@example.org");
            Screen.Tap("Submit");

            // A known address gets the check-your-email message and an unknown one the
            // unsuccessful message.
            Screen.WaitFor("! Please check your e-mail for the password recovery link.");
            Screen.Answer("OK");
            Screen.Type("Email address", "nobody@example.org");
            Screen.Tap("Submit");

            Screen.WaitFor("! Password recovery was unsuccessful. Please check your e-mail address and try again.");
        }

        [Fact]
        public void ForgotPasswordWithoutAnAtWarns()
        {
            // No server here: the missing @ is caught before any call is made.
            StartApp();
            Open("Log in");
            Screen.Tap("Forgot password");
            Screen.Type("Email address", "alice.example.org");
            Screen.Tap("Submit");

            Screen.WaitFor("! Please enter a valid Email Address.");
        }

        [Fact]
        public void FacebookWithAKnownIdentitySignsIn()
        {
            StartServer();
            // The identity is token, email, first name and last name; this email belongs to an
            // existing account, so the app signs straight in.
            Environment.SetEnvironmentVariable("QUARATO_FACEBOOK_IDENTITY", "fb-carol-token,carol@example.org,Carol,Reed");
            StartApp();
            Open("Facebook");

            Screen.WaitFor("== Restaurant Search ==");
            Assert.Equal("carol", QuaraToApp.AEUserProfile.data.account.username);
            Assert.NotEqual("", Settings.BearerAccessToken);
        }

        [Fact]
        public void FacebookWithAnUnknownIdentityRegistersIt()
        {
            StartServer();
            // An identity with no account opens the register form with the names filled in and no
            // password field.
            Environment.SetEnvironmentVariable("QUARATO_FACEBOOK_IDENTITY", "fb-erin-token,erin@example.org,Erin,Wolfe");
            StartApp();
            Open("Facebook");

            Screen.WaitFor("First name: Erin");
            Assert.Contains("Last name: Wolfe", Screen.Lines());
            Assert.DoesNotContain(Screen.Lines(), l => l.StartsWith("Password:"));
            Screen.Type("Username", "erin");
            Screen.Tap("Register");

            Screen.WaitFor("== Restaurant Search ==");
            Assert.Equal("erin", QuaraToApp.AEUserProfile.data.account.username);
        }

        [Fact]
        public void TwitterWithALinkedIdentitySignsIn()
        {
            StartServer();
            // The Twitter token is linked on the server first, and EnsureSuccessStatusCode stops
            // the test right there if the link fails.
            var link = "{\"provider\":\"twitter\",\"token\":\"tw-dan-token\",\"secret\":\"\",\"username\":\"dan\",\"lastName\":\"Cole\",\"firstName\":\"Dan\",\"emailAddress\":\"dan@example.org\"}";
            Api.PutAsync("account/registerWith", new StringContent(link, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            Environment.SetEnvironmentVariable("QUARATO_TWITTER_IDENTITY", "tw-dan-token,dan@example.org,Dan,Cole");
            StartApp();
            Open("Twitter");

            Screen.WaitFor("== Restaurant Search ==");
            Assert.Equal("dan", QuaraToApp.AEUserProfile.data.account.username);
        }

        [Fact]
        public void TwitterNotCompletedReturnsToTheChoices()
        {
            // With no identity and no server the Twitter sign-in does not complete.
            StartApp();
            Open("Twitter");

            // Waits until the Printed log shows the landing page again after the Twitter page.
            WaitUntil(() => Shown().SkipWhile(l => l != "== Twitter ==").Contains("== QuaraTo =="));
            Assert.Equal("== QuaraTo ==", Screen.Lines()[0]);
            Assert.Equal("", Settings.BearerAccessToken);
        }

        [Fact]
        public void FacebookWithNoAnswerFromTheServerReturnsToTheChoices()
        {
            // An identity is set but no server is running, so the sign-in gets no answer.
            Environment.SetEnvironmentVariable("QUARATO_FACEBOOK_IDENTITY", "fb-carol-token,carol@example.org,Carol,Reed");
            StartApp();
            Open("Facebook");

            WaitUntil(() => Shown().SkipWhile(l => l != "== Facebook ==").Contains("== QuaraTo =="));
            Assert.Equal("", Settings.BearerAccessToken);
        }

        [Fact]
        public void AppleWithAnUnknownIdentityRegistersItAndSignsIn()
        {
            StartServer();
            // Three comma-separated values with the email second; the email is filled into the
            // form and the names are typed.
            Environment.SetEnvironmentVariable("QUARATO_APPLE_IDENTITY", "apple-frank,frank@example.org,apple-frank-token");
            StartApp();
            Open("Apple");

            Screen.WaitFor("Email address: frank@example.org");
            Screen.Type("Username", "frank");
            Screen.Type("First name", "Frank");
            Screen.Type("Last name", "Hale");
            Screen.Tap("Register");

            Screen.WaitFor("== Restaurant Search ==");
            Assert.Equal("frank", QuaraToApp.AEUserProfile.data.account.username);
        }

        [Fact]
        public void LogInWithNoAnswerFromTheServerShowsTheFixedMessage()
        {
            // With no server the app shows its own fixed message rather than a server error.
            StartApp();
            Open("Log in");
            Screen.Type("Username", "alice");
            Screen.Type("Password", "alice-pass1");
            Screen.Tap("Log in");

            Screen.WaitFor("! Login Unsuccessful! Please check your username and password.");
        }

        [Fact]
        public void ASocialRegistrationAsksNoPasswordButAUsernameAndADigitZip()
        {
            // Social registration needs no password, but it does need a username, and a zip code
            // must be five digits or empty.
            var vm = new RegisterUserViewModel { IsSocialLogin = true, FirstName = "Erin", LastName = "Wolfe", EmailAddress = "erin@example.org", ZipCode = "6270a" };

            Assert.Equal(new[] { "Please enter a Username.", "Please enter a 5 digit Zip Code." }, vm.CheckForErrors());
            vm.Username = "erin";
            vm.ZipCode = "";
            Assert.Empty(vm.CheckForErrors());
        }
    }
}
