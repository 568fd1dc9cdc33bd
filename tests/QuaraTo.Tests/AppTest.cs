using System;
using System.Collections.Generic;
using System.IO;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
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

        /// <summary>Starts the server stand-in with its seed data and points the app at it; returns its address.</summary>
        protected string StartServer()
        {
            var (app, url) = QuaraToServer.Program.StartAsync().GetAwaiter().GetResult();
            server = app;
            Environment.SetEnvironmentVariable("QUARATO_API_URL", url);
            Environment.SetEnvironmentVariable("QUARATO_GEOCODE_URL", url);
            return url;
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
