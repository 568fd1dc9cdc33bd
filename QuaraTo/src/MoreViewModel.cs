using System;
using System.Collections.Generic;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// The More page: the site's static links, rating the app, and logging in or out.
    /// </summary>
    [ViewType(typeof(MorePage))]
    public class MoreViewModel : ViewModel
    {
        bool _isLoggedIn;
        Command _logoutCommand;
        Command _loginCommand;

        /// <summary>
        /// One link of the list: its title and the address a tap opens.
        /// </summary>
        public class MoreLink
        {
            /// <summary>
            /// Gets the title shown for the link.
            /// </summary>
            public string Title { get; }

            /// <summary>
            /// Gets the address the link opens.
            /// </summary>
            public string Url { get; }

            /// <summary>
            /// Gets the command that opens the address through Device.OpenUri.
            /// </summary>
            public Command OpenCommand { get; }

            /// <summary>
            /// Creates a link with its title and address.
            /// </summary>
            public MoreLink(string title, string url)
            {
                Title = title;
                Url = url;
                OpenCommand = new Command(() =>
                {
                    GoogleAnalytics.Current.Tracker.SendEvent("More Page", "click", title);
                    Device.OpenUri(new Uri(url));
                });
            }
        }

        /// <summary>
        /// Builds the links, each address formatted with QuaraToApp.UrlSubDomain.
        /// </summary>
        public MoreViewModel()
        {
            var sub = QuaraToApp.UrlSubDomain;
            Links = new List<MoreLink>
            {
                new MoreLink("Add a Restaurant", string.Format(ConstValues.STATIC_LINK_ADD_A_RESTAURANT, sub)),
                new MoreLink("Dining Tips", string.Format(ConstValues.STATIC_LINK_DINING_TIPS, sub)),
                new MoreLink("Blog", string.Format(ConstValues.STATIC_LINK_BLOG, sub)),
                new MoreLink("Disney World", string.Format(ConstValues.STATIC_LINK_DISNEY_WORLD, sub)),
                new MoreLink("New York City", string.Format(ConstValues.STATIC_LINK_NYC, sub)),
                new MoreLink("Washington DC", string.Format(ConstValues.STATIC_LINK_DC, sub)),
                new MoreLink("Top 10 Chains", string.Format(ConstValues.STATIC_LINKS_TOP_10_CHAINS, sub)),
                new MoreLink("Contact Us", string.Format(ConstValues.STATIC_LINKS_CONTACT_US, sub)),
                new MoreLink("Legal", string.Format(ConstValues.STATIC_LINK_LEGAL, sub)),
                new MoreLink("Add Other Allergies", string.Format(ConstValues.STATIC_LINK_ADDALLERGENS, sub)),
                new MoreLink("Rate the App", string.Format(ConstValues.ANDROID_APP_URL, sub)),
            };
            AdSource = string.Format(Device.RuntimePlatform == Device.iOS ? ConstValues.HTML_AD_LINK_IOS : ConstValues.HTML_AD_LINK_ANDROID, sub);
        }

        /// <summary>
        /// Gets the links shown on the page.
        /// </summary>
        public List<MoreLink> Links { get; }

        /// <summary>
        /// Gets the address of the ad the page shows.
        /// </summary>
        public string AdSource { get; }

        /// <summary>
        /// Gets the app's version and build.
        /// </summary>
        public string VersionText => $"Version {ConstValues.VERSION_NUMBER} ({ConstValues.BUILD_NUMBER})";

        /// <summary>
        /// Gets or sets whether a user is signed in (a bearer token is held).
        /// </summary>
        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set
            {
                SetProperty(ref _isLoggedIn, value);
                OnPropertyChanged(nameof(IsLoggedOut));
            }
        }

        /// <summary>
        /// Gets whether no user is signed in.
        /// </summary>
        public bool IsLoggedOut => !IsLoggedIn;

        /// <summary>
        /// Logs out through QuaraToApp.LogoffAction, which shows the profile page signed out.
        /// </summary>
        public Command LogoutCommand => _logoutCommand ?? (_logoutCommand = new Command(() =>
        {
            QuaraToApp.LogoffAction();
            IsLoggedIn = false;
        }));

        /// <summary>
        /// Opens the sign-in flow.
        /// </summary>
        public Command LoginCommand => _loginCommand ?? (_loginCommand = new Command(async () =>
        {
            if (QuaraToApp.LoginLandingPageIsActive)
            {
                return;
            }
            QuaraToApp.LoginLandingPageIsActive = true;
            await PageFlows.DisplayLoginLandingPage();
            QuaraToApp.LoginLandingPageIsActive = false;
        }));

        /// <summary>
        /// Refreshes the signed-in state each time the page shows.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            QuaraToApp.WhereComingFrom = WhereComingFrom.MorePage;
            IsLoggedIn = !string.IsNullOrEmpty(QuaraToApp.QuaraToAppSettings?.BearerAccessToken);
            GoogleAnalytics.Current.Tracker.SendView("MorePage");
        }
    }
}
