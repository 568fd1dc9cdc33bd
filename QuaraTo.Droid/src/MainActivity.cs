/*
 * Hosts the shared Forms app as a portrait-locked Android activity. OnCreate sets the toolbar
 * layout, builds the service container once per process, starts push notifications and the UI
 * plugins, and only then calls LoadApplication, so shared code finds its services and renderers
 * ready. Back presses go to the popup plugin first, and permission results go to
 * Xamarin.Essentials before the base class.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Acr.UserDialogs;
using QuaraTo.Services;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Com.OneSignal;
using FFImageLoading.Forms.Platform;
using System;
using System.IO;
using System.Net;
using ImageCircle.Forms.Plugin.Droid;
using Plugin.CurrentActivity;
using Plugin.Media;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Platform = Xamarin.Essentials.Platform;

namespace QuaraTo.Droid
{
    [Activity(Label = "QuaraTo",
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        Theme = "@style/QuaraToTheme")]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate, because FormsAppCompatActivity reads ToolbarResource
            // during its own OnCreate.
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            // The resolver is static, so a recreated activity reuses the existing registrations
            // instead of registering them again.
            if (!Resolver.IsSet)
            {
                SetIoc();
            }

            OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID")
                .EndInit();

            UserDialogs.Init(this);
			Xamarin.Essentials.Platform.Init(this, bundle);
			CrossCurrentActivity.Current.Init(this, bundle);
            CachedImageRenderer.Init(true);
            Popup.Init(this, bundle);
            AppHelper.FastCellCache = FastCellCache.Instance;
            Forms.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            ImageCircleRenderer.Init();
            // Whenever a Forms view has a non-blank StyleId, it is copied to the native
            // ContentDescription so the view can be found by that id; blank or whitespace ids are
            // skipped.
            Forms.ViewInitialized += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(e.View.StyleId))
                {
                    e.NativeView.ContentDescription = e.View.StyleId;
                }
            };

            // Accepts a server certificate only when the TLS check reports no policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

            // Runs after every Init call above, so the app starts with its plugins and renderers
            // registered.
            LoadApplication(new QuaraToApp());
        }

        void SetIoc()
        {
            var resolverContainer = new SimpleContainer();
            var path = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "xforms.db");

            resolverContainer
                .Register<IAccountService, AccountService>()
                .Register<IAllergenService, AllergenService>()
                .Register<IProfileService, ProfileService>()
                .Register<Services.IRestaurantService, Services.RestaurantService>()
                .Register<IReviewService, ReviewService>()
                .Register<IRecognitionService, RecognitionService>()
                .Register<IShare, ShareImplementation>()
                .Register<IImageResize, ImageResizeImplementation>()
                .Register<IImageHelper, ImageHelperImplemenation>()
                .Register<IDependencyContainer>(t => resolverContainer)
                .Register<IBadgeService, BadgeService>();

            Resolver.SetResolver(resolverContainer.GetResolver());
        }

        public override void OnBackPressed()
        {
            // base.OnBackPressed is passed so the popup plugin can fall back to the default back
            // handling.
            if (Popup.SendBackPressed(base.OnBackPressed))
            {
            }
            else
            {
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
