// Stands in for the phone's sign-in screens: the Android renderers of FacebookLoginPage and
// TwitterLoginPage, which run the provider's OAuth screens and send the result with
// MessagingCenter, and Apple's sign-in service (IAppleSignInService). Instead of the provider's
// screens, each answers with the identity in an environment variable:
// QUARATO_FACEBOOK_IDENTITY / QUARATO_TWITTER_IDENTITY = "token,email,first name,last name"
// (unset = not completed), QUARATO_APPLE_IDENTITY = "user id,email,token" (unset = null).
using System;
using System.Threading.Tasks;
using QuaraTo;
using QuaraTo.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(FacebookLoginPage), typeof(FacebookLoginRenderer))]
[assembly: ExportRenderer(typeof(TwitterLoginPage), typeof(TwitterLoginRenderer))]
[assembly: Dependency(typeof(AppleSignInStandIn))]

namespace QuaraTo.Droid
{
    /// <summary>
    /// Takes the place of the Facebook OAuth renderer: answers "FacebookLoginCompleted" with the
    /// identity in QUARATO_FACEBOOK_IDENTITY, or "FacebookLoginNotCompleted".
    /// </summary>
    public class FacebookLoginRenderer : PageRenderer
    {
        /// <summary>
        /// When the page is shown, sends the provider's answer.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                SocialSignIn.Answer("facebook", "QUARATO_FACEBOOK_IDENTITY", "FacebookLoginCompleted", "FacebookLoginNotCompleted");
            }
        }
    }

    /// <summary>
    /// Takes the place of the Twitter OAuth renderer: answers "TwitterLoginCompleted" with the
    /// identity in QUARATO_TWITTER_IDENTITY, or "TwitterLoginNotCompleted".
    /// </summary>
    public class TwitterLoginRenderer : PageRenderer
    {
        /// <summary>
        /// When the page is shown, sends the provider's answer.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                SocialSignIn.Answer("twitter", "QUARATO_TWITTER_IDENTITY", "TwitterLoginCompleted", "TwitterLoginNotCompleted");
            }
        }
    }

    static class SocialSignIn
    {
        /// <summary>
        /// Sends, once the page is up (as the OAuth screens answer later), the completed message
        /// with the identity read from the variable, or the not-completed one.
        /// </summary>
        public static void Answer(string provider, string variable, string completed, string notCompleted)
        {
            var identity = Environment.GetEnvironmentVariable(variable);
            Device.BeginInvokeOnMainThread(() =>
            {
                if (string.IsNullOrEmpty(identity))
                {
                    MessagingCenter.Send(new OAuthResponse { Provider = provider, Avatar = string.Empty }, notCompleted);
                    return;
                }
                var parts = (identity + ",,,").Split(',');
                MessagingCenter.Send(new OAuthResponse
                {
                    Provider = provider,
                    AccessToken = parts[0],
                    Secret = string.Empty,
                    EmailAddress = parts[1],
                    FirstName = parts[2],
                    LastName = parts[3],
                    Id = parts[0],
                    Avatar = string.Empty
                }, completed);
            });
        }
    }

    /// <summary>
    /// Takes the place of Apple's sign-in service: answers with the identity in QUARATO_APPLE_IDENTITY.
    /// </summary>
    public class AppleSignInStandIn : IAppleSignInService
    {
        /// <summary>
        /// Gets whether Apple sign-in can be offered: always.
        /// </summary>
        public bool IsAvailable => true;

        /// <summary>
        /// Authorized for the user id in QUARATO_APPLE_IDENTITY, else NotFound.
        /// </summary>
        public Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId)
        {
            var account = Read();
            return Task.FromResult(account != null && account.UserId == userId ? AppleSignInCredentialState.Authorized : AppleSignInCredentialState.NotFound);
        }

        /// <summary>
        /// The account in QUARATO_APPLE_IDENTITY ("user id,email,token"), or null (cancelled).
        /// </summary>
        public Task<AppleAccount> SignInAsync()
        {
            return Task.FromResult(Read());
        }

        static AppleAccount Read()
        {
            var identity = Environment.GetEnvironmentVariable("QUARATO_APPLE_IDENTITY");
            if (string.IsNullOrEmpty(identity))
            {
                return null;
            }
            var parts = (identity + ",,").Split(',');
            return new AppleAccount { UserId = parts[0], Email = parts[1], Token = parts[2] };
        }
    }
}
