/*
 * Runs the Facebook step of social login by listening on MessagingCenter for the OAuth outcome and
 * turning it into a WhereToGoNextForSocialFlow result on the caller's TaskCompletionSource. A
 * completed OAuth is exchanged with the account service for an account. On success, the bearer
 * token is stored in both settings stores and the profile is loaded. If the reply's Error message
 * has no text, the OAuth data is sent on to registration instead. Both subscriptions are removed
 * once an outcome is known. The appearing and disappearing handlers use InitialCall to tell the
 * page's first showing from later ones, and they behave differently by platform.
 */
using System;
using QuaraTo.Models;
using System.Threading;
using System.Threading.Tasks;
using QuaraTo.Pages.Login;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace QuaraTo
{
    [ViewType(typeof(FacebookLoginPage))]
    public class FacebookLoginViewModel : ViewModel
    {
        public bool InitialCall { set; get; }
        public LoginLandingViewModel CallingView { get; set; }
        public OAuthSettings OAuthSettings { get; set; }
        /// <summary>
        /// Set by the caller before the page is shown. Every result goes through TrySetResult, so
        /// whichever outcome arrives first wins.
        /// </summary>
        public TaskCompletionSource<WhereToGoNextForSocialFlow> TaskCompletionSource { get; set; }

        public FacebookLoginViewModel()
        {
            MessagingCenter.Subscribe<OAuthResponse>(this, "FacebookLoginCompleted", (OAuthResponse oAuth) =>
            {
                // On Android, a completed OAuth clears InitialCall, so the page's next
                // disappearance is treated as the end of the flow.
                Device.OnPlatform(() => { }, () =>
                {
                    this.InitialCall = false;
                }, () => { });

                // Call the helper function which will log in with the info we got from OAuth
                // and continue the flow accordingly.

                // A failed login ends the flow as a cancelled one, so its caller is not left waiting.
                this.CompleteSocialLogin(oAuth).ContinueWith(t => this.TaskCompletionSource.TrySetResult(new WhereToGoNextForSocialFlow() { WhereToGoNext = WhereToGoNext.SocialLoginCancelled, OAuthResponse = null }), TaskContinuationOptions.OnlyOnFaulted);

            });

            MessagingCenter.Subscribe<OAuthResponse>(this, "FacebookLoginNotCompleted", (OAuthResponse oAuth) =>
            {
                Device.OnPlatform(() => { }, () =>
                {
                }, () => { });


                // A cancelled OAuth ends the flow too, so both subscriptions are removed.
                MessagingCenter.Unsubscribe<OAuthResponse>(this, "FacebookLoginCompleted");
                MessagingCenter.Unsubscribe<OAuthResponse>(this, "FacebookLoginNotCompleted");
                this.TaskCompletionSource.TrySetResult(new WhereToGoNextForSocialFlow() { WhereToGoNext = WhereToGoNext.SocialLoginCancelled, OAuthResponse = null });



            });


        }

        /// <summary>
        /// Exchanges the provider's access token and secret for an account. An exception from the
        /// service or the profile load faults the returned task, which the subscriber above turns
        /// into a cancelled result. That has no effect if a result was already set.
        /// </summary>
        public async Task CompleteSocialLogin(OAuthResponse oauthResponse)
        {
               var loginTask = Resolver.Resolve<IAccountService>().LoginWithAsync(oauthResponse.Provider, oauthResponse.AccessToken, oauthResponse.Secret, new CancellationToken(false));

                var account = JOjbectToDtoConverter.ConvertToAccount(await loginTask);
                 if (account.data != null)
                {
                    Settings.BearerAccessToken = account.data.access_token;
                    Settings.SkipRegistration = true;
                    // need to set the local instance of settings too!
                    QuaraToApp.QuaraToAppSettings.DidJustLogIn = true;
                    QuaraToApp.QuaraToAppSettings.BearerAccessToken = account.data.access_token;
                    QuaraToApp.QuaraToAppSettings.SkipRegistration = true;
                    await QuaraToApp.LoadUserProfileGlobal();

                    MessagingCenter.Unsubscribe<OAuthResponse>(this, "FacebookLoginCompleted");
                    MessagingCenter.Unsubscribe<OAuthResponse>(this, "FacebookLoginNotCompleted");

                    this.TaskCompletionSource.TrySetResult(new WhereToGoNextForSocialFlow() { WhereToGoNext = WhereToGoNext.SocialLoginComplete, OAuthResponse = null });


                }
                else
                {
                    // Subscriptions are dropped before the outcome is chosen, so a repeated
                    // message cannot start a second login.
                    var error = account.messages.Find(x => x.severity == "Error");
                    MessagingCenter.Unsubscribe<OAuthResponse>(this, "FacebookLoginCompleted");
                    MessagingCenter.Unsubscribe<OAuthResponse>(this, "FacebookLoginNotCompleted");
                    // An Error message with no text is taken to mean the social account has no
                    // user yet, so registration gets the OAuth data; any other failure ends the
                    // flow as a cancelled one.
                    if ((error != null) && (error.message == null))
                    {
                        this.TaskCompletionSource.TrySetResult(new WhereToGoNextForSocialFlow() { WhereToGoNext = WhereToGoNext.Registration, OAuthResponse = oauthResponse });
                    }
                    else
                    {
                        this.TaskCompletionSource.TrySetResult(new WhereToGoNextForSocialFlow() { WhereToGoNext = WhereToGoNext.SocialLoginCancelled, OAuthResponse = null });
                    }
                }
        }



        public override async void OnViewAppearing()
        {
            base.OnViewAppearing();

            // On iOS, an appearance after InitialCall has been cleared means the OAuth screen has
            // returned, so this page pops itself. On Android, only the attempt flag is cleared.
            Device.OnPlatform(() =>
            {
                if (!this.InitialCall)
                {
                    QuaraToApp.IsSocialLoginAttempt = false;
                    Navigation.PopModalAsync(true);
                }
            }, () =>
            {
                QuaraToApp.IsSocialLoginAttempt = false;
            });

            GoogleAnalytics.Current.Tracker.SendView("FacebookLoginPage");
        }

        public override async void OnViewDisappearing()
        {
            base.OnViewDisappearing();

            // On iOS, the first disappearance only clears InitialCall and later ones complete the
            // flow. On Android, completion happens only once InitialCall is false. Because
            // TrySetResult is used, a Registration or cancelled result set earlier is not
            // overwritten.
            Device.OnPlatform(() =>
            {
                if (this.InitialCall)
                {
                    this.InitialCall = false;
                }
                else
                {

                    this.TaskCompletionSource.TrySetResult(new WhereToGoNextForSocialFlow() { WhereToGoNext = WhereToGoNext.SocialLoginComplete, OAuthResponse = null });

                }

            }, () =>
            {

                if (!this.InitialCall)
                {
                    this.TaskCompletionSource.TrySetResult(new WhereToGoNextForSocialFlow() { WhereToGoNext = WhereToGoNext.SocialLoginComplete, OAuthResponse = null });
                }

            }, () => { });
        }


    }
}
