using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using QuaraTo.Droid;
using Xunit;

namespace QuaraTo.Tests
{
    /// <summary>
    /// One collection: the tests run one at a time, as there is one app (with static state) at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AppCollection
    {
        public const string Name = "app";
    }

    /// <summary>
    /// Base of the tests that run the app: each test gets its own preferences file and storage
    /// folder, no GPS, photo or sign-in identity, and a server address where nothing listens
    /// unless it starts the server stand-in. The app is stopped after each test.
    /// </summary>
    [Collection(AppCollection.Name)]
    public abstract class AppTest : IDisposable
    {
        static readonly string[] Cleared =
        {
            "QUARATO_GPS_POSITION", "QUARATO_PHOTO", "QUARATO_FACEBOOK_IDENTITY", "QUARATO_TWITTER_IDENTITY", "QUARATO_APPLE_IDENTITY"
        };

        readonly string folder;
        WebApplication server;

        /// <summary>Every line the screen printed during the test.</summary>
        protected readonly List<string> Printed = new List<string>();

        /// <summary>The server stand-in's API (its address + "/api/v1/") once StartServer ran; signed in by SignInOnServer.</summary>
        protected HttpClient Api { get; private set; }

        protected AppTest()
        {
            Launcher.Stop();
            folder = Directory.CreateTempSubdirectory("quarato-test-").FullName;
            Environment.SetEnvironmentVariable("QUARATO_PREFERENCES", Path.Combine(folder, "preferences.json"));
            Environment.SetEnvironmentVariable("QUARATO_STORAGE", Path.Combine(folder, "storage"));
            Environment.SetEnvironmentVariable("QUARATO_API_URL", "http://127.0.0.1:1");
            Environment.SetEnvironmentVariable("QUARATO_GEOCODE_URL", "http://127.0.0.1:1");
            foreach (var name in Cleared)
            {
                Environment.SetEnvironmentVariable(name, null);
            }
            Screen.Printed += Record;
        }

        /// <summary>Starts the server stand-in with its seed data and points the app at it; returns it.</summary>
        protected WebApplication StartServer()
        {
            var (app, url) = QuaraToServer.Program.StartAsync().GetAwaiter().GetResult();
            server = app;
            Api = new HttpClient { BaseAddress = new Uri(url + "/api/v1/") };
            Environment.SetEnvironmentVariable("QUARATO_API_URL", url);
            Environment.SetEnvironmentVariable("QUARATO_GEOCODE_URL", url);
            return app;
        }

        /// <summary>Signs the user in on the server stand-in (password user + "-pass1"): the app starts with the token, and Api sends it.</summary>
        protected void SignInOnServer(string user)
        {
            var login = new StringContent("{\"username\":\"" + user + "\",\"password\":\"" + user + "-pass1\"}", System.Text.Encoding.UTF8, "application/json");
            Settings.BearerAccessToken = (string)JObject.Parse(Api.PostAsync("account/login", login).Result.Content.ReadAsStringAsync().Result)["data"]["access_token"];
            Api.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.BearerAccessToken);
        }

        /// <summary>The JSON the server stand-in answers a GET of path (under "/api/v1/") with.</summary>
        protected JObject GetJson(string path) => JObject.Parse(Api.GetStringAsync(path).Result);

        /// <summary>Logs in as alice from the sign-in flow's first page; the flow ends on search.</summary>
        protected static void LogInThroughThePage()
        {
            Screen.WaitFor("Welcome to QuaraTo");
            Screen.Tap("Log in");
            Screen.WaitFor("Username:");
            Screen.Type("Username", "alice");
            Screen.Type("Password", "alice-pass1");
            Screen.Tap("Log in");
            Screen.WaitFor("== Restaurant Search ==");
        }

        /// <summary>Types a place on the search page, taps Search and waits for the results page.</summary>
        protected static void SearchFor(string place)
        {
            Screen.Type("Type Location Here", place);
            Screen.Tap("Search");
            Screen.WaitFor("== Results ==");
        }

        /// <summary>Checks done on the app's main loop every 50 ms until it holds; fails after 10 s.</summary>
        protected static void WaitUntil(Func<bool> done)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!MainLoop.Current.Invoke(done))
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>Starts the app as Android does: MainActivity, OnCreate with no saved state.</summary>
        protected MainActivity StartApp() => Launcher.Start<MainActivity>();

        /// <summary>Ends the app and starts it again, as a new process (preferences and storage stay).</summary>
        protected void RestartApp() => Launcher.Restart();

        void Record(string line)
        {
            lock (Printed)
            {
                Printed.Add(line);
            }
        }

        public void Dispose()
        {
            Screen.Printed -= Record;
            Launcher.Stop();
            Api?.Dispose();
            server?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
