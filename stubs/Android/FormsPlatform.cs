// Stands in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init,
// Forms.ViewInitialized, FormsAppCompatActivity, and the platform services Forms asks for
// (Device.PlatformServices, ISystemResourcesProvider, IDeserializer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Starts Forms on the Android platform.
    /// </summary>
    public static class Forms
    {
        /// <summary>Raised once for each view as its native view is made.</summary>
        public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

        /// <summary>Gets whether Init has run.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Sets the platform services and the services Forms takes from DependencyService.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            IsInitialized = true;
        }

        internal static void RaiseViewInitialized(VisualElement view, Android.Views.View nativeView)
        {
            ViewInitialized?.Invoke(view, new ViewInitializedEventArgs { View = view, NativeView = nativeView });
        }

        internal static void Reset()
        {
            ViewInitialized = null;
            IsInitialized = false;
        }
    }

    /// <summary>
    /// A view and the native view made for it.
    /// </summary>
    public class ViewInitializedEventArgs : EventArgs
    {
        /// <summary>Gets the native view.</summary>
        public Android.Views.View NativeView { get; internal set; }

        /// <summary>Gets the Forms view.</summary>
        public VisualElement View { get; internal set; }
    }

    /// <summary>
    /// Device services of the Android platform, run on the host's main-thread loop.
    /// </summary>
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => MainLoop.Current != null && !MainLoop.Current.IsMainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Current?.Post(action);

        public Ticker CreateTicker() => new LoopTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 14;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(0, 0));
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

        public void OpenUriAction(Uri uri) => Screen.Print("open " + uri.OriginalString);

        public void QuitApplication() => Launcher.Activity?.Finish();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var loop = MainLoop.Current;
            Timer timer = null;
            timer = new Timer(_ =>
            {
                loop.Post(() =>
                {
                    if (!callback())
                    {
                        timer.Dispose();
                    }
                });
                if (loop.IsStopped)
                {
                    timer.Dispose();
                }
            }, null, interval, interval);
        }

        /// <summary>Animation frames every 16 ms, posted to the main-thread loop.</summary>
        sealed class LoopTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                var loop = MainLoop.Current;
                timer = new Timer(_ => loop?.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }

    /// <summary>The app's isolated storage: a folder "isolated" under the storage folder (QUARATO_STORAGE).</summary>
    sealed class IsolatedStorage : IIsolatedStorageFile
    {
        static string Root => Path.Combine(global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "isolated");

        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>The system styles: none beyond Forms' own.</summary>
    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in memory for the life of the process.</summary>
    sealed class Deserializer : IDeserializer
    {
        static readonly Dictionary<string, object> stored = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (stored)
            {
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(stored));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (stored)
            {
                stored.Clear();
                foreach (var p in properties)
                {
                    stored[p.Key] = p.Value;
                }
            }
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The activity that hosts a Forms application: the host's Screen shows its pages.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;

        /// <summary>Gets or sets the toolbar layout resource.</summary>
        public static int ToolbarResource { get; set; }

        /// <summary>Gets or sets the tab bar layout resource.</summary>
        public static int TabLayoutResource { get; set; }

        /// <summary>Starts the application: it becomes what the screen shows.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Screen.Attach(application);
        }

        /// <inheritdoc/>
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>The first resume starts the application, later ones resume it.</summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (application == null)
            {
                return;
            }
            if (!started)
            {
                started = true;
                application.SendStart();
            }
            else
            {
                application.SendResume();
            }
        }

        bool started;

        /// <summary>Sends the application to sleep.</summary>
        protected override void OnPause()
        {
            application?.SendSleep();
            base.OnPause();
        }

        /// <summary>
        /// Back closes the top modal page, else goes to the page on screen; with nothing to go
        /// back to, the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (application != null)
            {
                var modals = application.MainPage?.Navigation.ModalStack;
                if (modals != null && modals.Count > 0)
                {
                    var top = modals[modals.Count - 1];
                    if (!top.SendBackButtonPressed())
                    {
                        application.MainPage.Navigation.PopModalAsync();
                    }
                    return;
                }
                if (application.MainPage != null && application.MainPage.SendBackButtonPressed())
                {
                    return;
                }
            }
            base.OnBackPressed();
        }

        /// <inheritdoc/>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
