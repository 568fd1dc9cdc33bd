/*
 * Drives the modal sign-in flow through QuaraToApp.LostOurNav. Each Display...Async helper pushes
 * a modal page, hands its view model a TaskCompletionSource and returns that task, which finishes
 * only when a result is set on it. DisplayLoginLandingPage awaits the landing page's choice and
 * routes to the QuaraTo login, registration, or a Facebook or Twitter page, whose result then goes
 * to a Process...Action handler. Each handler pops as many modals as are still stacked, with
 * counts that differ between iOS and Android inside Device.OnPlatform, and then switches the main
 * page. Skipping sign-in records the skip and clears the bearer token.
 */
using System;
using Xamarin.Forms;

// Dependency service decorator to identify the platform.
[assembly: Dependency(typeof(QuaraTo.PageFlows))]

namespace QuaraTo
{
    public class PageFlows
    {

        /// <summary>
        /// The page flow when you first launch the app.
        /// </summary>
        public static async System.Threading.Tasks.Task DisplayLoginLandingPage(bool returnToCurrentFlow = false)
        {
            
            // Awaiting here suspends until the landing page's view model sets a result; the push
            // itself is not awaited inside DisplayLoginLandingPageAsync.
            WhereToGoNext nextStepInFlow = await DisplayLoginLandingPageAsync();

            // On Skip the landing page is still stacked and both skip helpers pop it;
            // returnToCurrentFlow chooses between returning to the page underneath and switching
            // to search. A result matched by no branch takes no step here.
            if (nextStepInFlow == WhereToGoNext.Skip)
            {
                if (returnToCurrentFlow == true)
                {
                    PopModalAndGoBack();
                }
                else
                {
                    PopModalAndGoToSearchPage();
                }
            }
            else if (nextStepInFlow == WhereToGoNext.QuaraToLogin)
            {
                // The landing page comes off before the login page goes on, so in the login
                // handler one pop removes the login page, and two remove it plus the
                // forgot-password page.
                await QuaraToApp.LostOurNav.PopModalAsync(true);
                // The handler is async void, so this method does not wait for it and completes
                // once the handler reaches its first await.
                ProcessDisplayQuaraToLoginPageAction(await DisplayQuaraToLoginPageAsync(), returnToCurrentFlow);
            }
            else if (nextStepInFlow == WhereToGoNext.Registration)
            {
                // Same order as the login branch: after this pop only the registration modal is
                // stacked, so the registration handler pops once.
                await QuaraToApp.LostOurNav.PopModalAsync(true);
                ProcessDisplayRegisterUserPageAction(await DisplayRegisterUserPageAsync(), returnToCurrentFlow);
            }
            else if (nextStepInFlow == WhereToGoNext.FacebookLogin)
            {
                // The landing page is not popped for social sign-in, so the social page stacks on
                // top of it, which is why the social handler pops two or three modals on Android.
                // OAuthSettings is assigned before the push, so it already holds the Facebook
                // settings when the page is created.
                QuaraToApp.IsSocialLoginAttempt = true;
                QuaraToApp.OAuthSettings = QuaraToApp.FacebookOAuthSettings;
                ProcessSocialLoginPageAction(await DisplaySocialLoginPageForFacebookAsync(), returnToCurrentFlow);
            }
            else if (nextStepInFlow == WhereToGoNext.TwitterLogin)
            {
                // Mirror of the Facebook branch, using the Twitter settings.
                QuaraToApp.IsSocialLoginAttempt = true;
                QuaraToApp.OAuthSettings = QuaraToApp.TwitterOAuthSettings;
                ProcessSocialLoginPageAction(await DisplaySocialLoginPageForTwitterAsync(), returnToCurrentFlow);
            }
        }

        /// <summary>
        /// Social pages also get InitialCall = true; their result type carries an OAuthResponse,
        /// which the registration branch of the social handler uses.
        /// </summary>
        private static System.Threading.Tasks.Task<WhereToGoNextForSocialFlow> DisplaySocialLoginPageForFacebookAsync()
        {
            // The completion source is the only link back: the returned task completes when the
            // pushed view model sets a result on it and stays pending otherwise.
            System.Threading.Tasks.TaskCompletionSource<WhereToGoNextForSocialFlow> tcs = new System.Threading.Tasks.TaskCompletionSource<WhereToGoNextForSocialFlow>();
            // PushModalAsync is not awaited, so the task is returned while the push may still be
            // running; the callback receives the new view model and sets its fields.
            QuaraToApp.LostOurNav.PushModalAsync<FacebookLoginViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; vm.InitialCall = true; }, true);
            return tcs.Task;
        }

        /// <summary>
        /// Twitter counterpart of the Facebook helper, pushing TwitterLoginViewModel.
        /// </summary>
        private static System.Threading.Tasks.Task<WhereToGoNextForSocialFlow> DisplaySocialLoginPageForTwitterAsync()
        {
            System.Threading.Tasks.TaskCompletionSource<WhereToGoNextForSocialFlow> tcs = new System.Threading.Tasks.TaskCompletionSource<WhereToGoNextForSocialFlow>();
            QuaraToApp.LostOurNav.PushModalAsync<TwitterLoginViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; vm.InitialCall = true; }, true);
            return tcs.Task;
        }

        /// <summary>
        /// Unlike the other helpers this is an instance method, so callers need a PageFlows object,
        /// such as one DependencyService supplies through the registration at the top. It pushes
        /// the same RegisterUserViewModel as plain registration.
        /// </summary>
        public System.Threading.Tasks.Task<WhereToGoNext> DisplayEditProfilePageAsync()
        {
            System.Threading.Tasks.TaskCompletionSource<WhereToGoNext> tcs = new System.Threading.Tasks.TaskCompletionSource<WhereToGoNext>();
            QuaraToApp.LostOurNav.PushModalAsync<RegisterUserViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; }, true);
            return tcs.Task;
        }

        /// <summary>
        /// goBackToCurrentFlow is copied to the landing view model; DisplayLoginLandingPage calls
        /// this with no argument, so there the value is false.
        /// </summary>
        public static System.Threading.Tasks.Task<WhereToGoNext> DisplayLoginLandingPageAsync(bool goBackToCurrentFlow = false)
        {
            System.Threading.Tasks.TaskCompletionSource<WhereToGoNext> tcs = new System.Threading.Tasks.TaskCompletionSource<WhereToGoNext>();
            QuaraToApp.LostOurNav.PushModalAsync<LoginLandingViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; vm.GoBackToCurrentFlow = goBackToCurrentFlow; }, true);
            return tcs.Task;
        }

        private static System.Threading.Tasks.Task<WhereToGoNext> DisplayQuaraToLoginPageAsync()
        {
            System.Threading.Tasks.TaskCompletionSource<WhereToGoNext> tcs = new System.Threading.Tasks.TaskCompletionSource<WhereToGoNext>(); 
            QuaraToApp.LostOurNav.PushModalAsync<AELoginViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; }, true);
            return tcs.Task;
        }

        private static System.Threading.Tasks.Task<WhereToGoNext> DisplayRegisterUserPageAsync()
        {
            System.Threading.Tasks.TaskCompletionSource<WhereToGoNext> tcs = new System.Threading.Tasks.TaskCompletionSource<WhereToGoNext>();
            QuaraToApp.LostOurNav.PushModalAsync<RegisterUserViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; }, true);
            return tcs.Task;
        }

        /// <summary>
        /// Prefills the registration page from the OAuth response and marks it as social;
        /// AvatarOption "social" and the avatar are set only when Avatar is non-empty.
        /// </summary>
        public static System.Threading.Tasks.Task<WhereToGoNext> DisplayRegisterUserForSocialPageAsync(OAuthResponse oauthResponse)
        {
            System.Threading.Tasks.TaskCompletionSource<WhereToGoNext> tcs = new System.Threading.Tasks.TaskCompletionSource<WhereToGoNext>();
            QuaraToApp.LostOurNav.PushModalAsync<RegisterUserViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; vm.IsSocialLogin = true; vm.FirstName = oauthResponse.FirstName; vm.LastName = oauthResponse.LastName; vm.EmailAddress = oauthResponse.EmailAddress; vm.Provider = oauthResponse.Provider; vm.Token = oauthResponse.AccessToken; vm.Secret = oauthResponse.Secret;
                if (oauthResponse.Avatar.Length > 0) { vm.AvatarOption = "social"; vm.Avatar = oauthResponse.Avatar; } }, true);
            return tcs.Task;
        }

        /// <summary>
        /// Pushed on top of the still-open login page, which is why every outcome handled for it
        /// pops two modals.
        /// </summary>
        private static System.Threading.Tasks.Task<WhereToGoNext> DisplayForgotPasswordPageAsync()
        {
            System.Threading.Tasks.TaskCompletionSource<WhereToGoNext> tcs = new System.Threading.Tasks.TaskCompletionSource<WhereToGoNext>();
            QuaraToApp.LostOurNav.PushModalAsync<ForgotPasswordViewModel>((vm, page) => { vm.TaskCompletionSource = tcs; }, true); 
            return tcs.Task;
        }

        /// <summary>
        /// Pop counts follow the modal stack: the landing page, then the social page, then in the
        /// registration branch the social registration page.
        /// </summary>
        private static async void ProcessSocialLoginPageAction(WhereToGoNextForSocialFlow nextStepInFlow, bool returnToCurrentFlow)
        {
            if (nextStepInFlow.WhereToGoNext == WhereToGoNext.SocialLoginComplete)
            {
                // On iOS a single pop is started without awaiting; on Android two awaited pops
                // remove the social page and the landing page beneath it.
                Device.OnPlatform(iOS: () =>
                {
                    QuaraToApp.LostOurNav.PopModalAsync(true);
                },
                            Android: async () =>
                {
                    // On Android the landing page is marked inactive only when sign-in left a
                    // non-empty bearer token.
                    if (QuaraToApp.QuaraToAppSettings.BearerAccessToken.Length > 0)
                        QuaraToApp.LoginLandingPageIsActive = false;

                    await QuaraToApp.LostOurNav.PopModalAsync(true);
                    await QuaraToApp.LostOurNav.PopModalAsync(true);                    
                });
                // Device.OnPlatform does not await the async lambda, so this runs once the first
                // Android pop has started rather than after both have finished.
                GoToSearchPage();
            }
            else if (nextStepInFlow.WhereToGoNext == WhereToGoNext.SocialLoginCancelled)
            {
                // Both platforms clear LoginLandingPageIsActive; GoToLoginPage has no iOS action,
                // so on iOS nothing follows the pop.
                Device.OnPlatform(iOS: async () =>
                {
                    QuaraToApp.LoginLandingPageIsActive = false;
                    await QuaraToApp.LostOurNav.PopModalAsync(true);
                        GoToLoginPage();
                    }, Android: async () =>
                    {
                        QuaraToApp.LoginLandingPageIsActive = false;
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        GoToLoginPage();
                    });
            }
            else if (nextStepInFlow.WhereToGoNext == WhereToGoNext.Registration)
            {
                WhereToGoNext whereToGoNextFromRegistration;
                // The registration page is pushed over the social and landing pages, neither of
                // which is popped first.
                whereToGoNextFromRegistration = await DisplayRegisterUserForSocialPageAsync(nextStepInFlow.OAuthResponse);

                if (whereToGoNextFromRegistration == WhereToGoNext.Back)
                {
                    // Back: iOS pops two modals, while Android pops all three and then shows the
                    // profile page.
                    Device.OnPlatform(iOS: async () =>
                    {
                       await QuaraToApp.LostOurNav.PopModalAsync(true);
                       await QuaraToApp.LostOurNav.PopModalAsync(true);
                    }, Android: async () =>
                    {
                        QuaraToApp.LoginLandingPageIsActive = false;
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        GoToLoginPage();
                    });
                }
                else if (whereToGoNextFromRegistration == WhereToGoNext.Skip)
                {
                    // Skip: iOS pops one modal, then PopModalAndGoToSearchPage records the skip,
                    // clears the token and pops the next. The Android branch pops three and
                    // switches to search without recording the skip or clearing the token.
                    Device.OnPlatform(iOS: async () =>
                    {
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        PopModalAndGoToSearchPage();
                    }, Android: async () =>
                    {
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        GoToSearchPage();
                    });

                }
                else if (whereToGoNextFromRegistration == WhereToGoNext.SearchPage)
                {
                    // Both platforms end on search; Android pops one more modal than iOS, as in
                    // the other branches.
                    Device.OnPlatform(iOS: async () =>
                    {
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        GoToSearchPage();
                    },
                            Android: async () =>
                    {
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        GoToSearchPage();
                    });
                }
            }
        }

        /// <summary>
        /// Only the registration modal is stacked here, because the landing page was popped before
        /// it was pushed.
        /// </summary>
        private static async void ProcessDisplayRegisterUserPageAction(WhereToGoNext nextStepInFlow, bool returnToCurrentFlow)
        {
            if (nextStepInFlow == WhereToGoNext.Back)
            {
                // On Back, Android also shows the profile page unless the caller asked to return
                // to its current flow; iOS only pops.
                Device.OnPlatform(
                        iOS: async () =>
                        {
                            await QuaraToApp.LostOurNav.PopModalAsync(true);
                        },
                        Android: async () =>
                        {
                            // This is needed for Android.
                            await QuaraToApp.LostOurNav.PopModalAsync(true);
                            if (returnToCurrentFlow == false)
                            {
                                GoToLoginPage();
                                
                            }
                        });
            }
            else if (nextStepInFlow == WhereToGoNext.Skip)
            {
                if (returnToCurrentFlow == true)
                {
                    PopModalAndGoBack();
                }
                else
                {
                    PopModalAndGoToSearchPage();
                }
            }
            else if (nextStepInFlow == WhereToGoNext.SearchPage)
            {
                // The registration page is always popped; search is selected only when not
                // returning to the current flow.
                await QuaraToApp.LostOurNav.PopModalAsync(true);
                if (returnToCurrentFlow == false)
                {
                    GoToSearchPage();
                }
            }
        }

        private static async void ProcessDisplayQuaraToLoginPageAction(WhereToGoNext nextStepInFlow, bool returnToCurrentFlow)
        {
            // Back on Android always shows the profile page, unlike the registration handler,
            // which checks returnToCurrentFlow.
            if (nextStepInFlow == WhereToGoNext.Back)
            {
                Device.OnPlatform(
                                iOS: async () =>
                                {
                                    await QuaraToApp.LostOurNav.PopModalAsync(true);
                                },
                                Android: async () =>
                                {
                                    await QuaraToApp.LostOurNav.PopModalAsync(true);
                                    GoToLoginPage();
                                });
            }
            else if (nextStepInFlow == WhereToGoNext.Skip)
            {
                if (returnToCurrentFlow == true)
                {
                    PopModalAndGoBack();
                }
                else
                {
                    PopModalAndGoToSearchPage();
                }
            }
            else if (nextStepInFlow == WhereToGoNext.SearchPage)
            {
                await QuaraToApp.LostOurNav.PopModalAsync(true);
                if (returnToCurrentFlow == false)
                {
                    GoToSearchPage();
                }
            }
            else if (nextStepInFlow == WhereToGoNext.ForgotPasswordPage)
            {
                WhereToGoNext whereToGoNextFromForgotPassword;
                // The forgot-password page sits above the login page, so both handled outcomes pop
                // two modals, and on Android the profile page then shows. Back and
                // ForgotPasswordComplete are handled the same way, and any other result takes no
                // step.
                whereToGoNextFromForgotPassword = await DisplayForgotPasswordPageAsync();

                if (whereToGoNextFromForgotPassword == WhereToGoNext.Back)
                {
                    Device.OnPlatform(iOS: async () =>
                    {
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                    },
                            Android: async () =>
                    {
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        GoToLoginPage();
                    });
                }
                else if (whereToGoNextFromForgotPassword == WhereToGoNext.ForgotPasswordComplete)
                {
                    Device.OnPlatform(iOS: async () =>
                    {
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                    },
                            Android: async () =>
                    {
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        await QuaraToApp.LostOurNav.PopModalAsync(true);
                        GoToLoginPage();
                    });
                }
            }
        }

        /// <summary>
        /// Skipping records the choice (kept in Settings for the next start) with a timestamp and
        /// clears the bearer token, so no token from an earlier sign-in stays in use.
        /// </summary>
        private static async void PopModalAndGoBack()
        {
            // the user decided not to login.
            Settings.SkipRegistration = true;
            // The same flag is also set on QuaraToAppSettings, next to a local-time stamp from
            // DateTime.Now.
            QuaraToApp.QuaraToAppSettings.SkipRegistration = true;
            QuaraToApp.QuaraToAppSettings.SkipRegistrationTimeStamp = DateTime.Now;
            QuaraToApp.QuaraToAppSettings.BearerAccessToken = "";
            // Pops whichever modal is on top and returns to the page beneath it, without changing
            // the tab or Detail.
            await QuaraToApp.LostOurNav.PopModalAsync(true);
        }

        /// <summary>
        /// Same bookkeeping as PopModalAndGoBack, but the search page is selected before the top
        /// modal is popped.
        /// </summary>
        private static async void PopModalAndGoToSearchPage()
        {
            // the user decided not to login.
            Settings.SkipRegistration = true;
            QuaraToApp.QuaraToAppSettings.SkipRegistration = true;
            QuaraToApp.QuaraToAppSettings.SkipRegistrationTimeStamp = DateTime.Now;
            QuaraToApp.QuaraToAppSettings.BearerAccessToken = "";
            // Search is selected first, so the pop reveals it rather than the earlier page.
            GoToSearchPage();
            await QuaraToApp.LostOurNav.PopModalAsync(true);
        }

        /// <summary>
        /// On iOS this selects the search tab of exTabbedPage. On Android it replaces the
        /// master-detail Detail with a new NavigationPage rooted at MenuPage.searchPage, so the
        /// previous Detail's navigation stack is no longer shown.
        /// </summary>
        public static async void GoToSearchPage()
        {
            Device.OnPlatform(iOS:() => {
                                QuaraToApp.exTabbedPage.CurrentPage = QuaraToApp.searchNavigationPage; 
                            },
                           Android: () => {
                                QuaraToApp.mainPageAndroid.Detail = new NavigationPage(MenuPage.searchPage);
                            });
        }

        /// <summary>
        /// iOS gets no action, so only Android changes page, placing MenuPage.myProfilePage in a
        /// new NavigationPage as Detail.
        /// </summary>
        public static async void GoToLoginPage()
        {
            Device.OnPlatform(
                    iOS: null,
                    Android: () => {
                                    QuaraToApp.mainPageAndroid.Detail = new NavigationPage(MenuPage.myProfilePage);
                                });
        }
    }
}
