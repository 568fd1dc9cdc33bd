/*
 * Backs the login landing screen, which offers sign-in with the app's own account, Facebook,
 * Twitter or Apple, as well as registration or skipping. Most buttons only complete the caller's
 * TaskCompletionSource with a WhereToGoNext value. Apple sign-in is handled here instead. Both a
 * native Apple result and an AppleLoginMessage sent over MessagingCenter go to
 * HandleAppleLoginAsync, which logs in through the account service. It then either stores the
 * token and closes the modal, or, when the reply's Error message has no text, opens registration
 * pre-filled with the Apple details and waits for it to finish.
 */
using System;
using System.Threading.Tasks;
using QuaraTo.Pages.Login;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using QuaraTo.Models;
using Plugin.GoogleAnalytics;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SkiaSharp;
using System.Threading;

namespace QuaraTo
{
    [ViewType(typeof(LoginLandingPage))]
	public class LoginLandingViewModel : ViewModel
	{
        IAppleSignInService _appleSignInService;

        Command _quaraToLoginCommand;
        Command _registerNowCommand;
        Command _facebookLoginCommand;
        Command _twitterLoginCommand;
		Command _skipLoginCommand;

        string _registerText;

        bool _isAdAvailable;

        public TaskCompletionSource<WhereToGoNext> TaskCompletionSource { get; set; }
        public bool GoBackToCurrentFlow { get; set; }
        public EventHandler<MessageEventArgs> GenericOKMessageToUser { get; set; }
        public EventHandler<MessageEventArgs> ConnectivityIssueMessageToUser { get; set; }

        public bool CloseWindowToggle { get; set; }

        Command _signInWithAppleCommand;


        public LoginLandingViewModel() {
            _appleSignInService = DependencyService.Get<IAppleSignInService>();

            // The subscription removes itself on the first message, so only one message is handled
            // per view model. A message with a blank UserID is dropped after unsubscribing.
            MessagingCenter.Subscribe<AppleLoginMessage>(this, "AppleLoginMessage", (message) => {
                MessagingCenter.Unsubscribe<AppleLoginMessage>(this, "AppleLoginMessage");

                if (!string.IsNullOrWhiteSpace(message.UserID))
                    HandleAppleLoginAsync(message.Email, message.IDToken, message.RefreshToken, message.AccessToken, message.UserID, "");
            });
        }

            public Command SkipLoginCommand
		{
			get
			{
				return this._skipLoginCommand ?? (this._skipLoginCommand = new Command(async () => await this.SkipLogin(), () => true));
			}
		}

		public Command LoginQuaraToCommand
		{
			get
			{
				return this._quaraToLoginCommand ?? (this._quaraToLoginCommand = new Command(async () => await this.ExecuteQuaraToLoginCommand(), () => true));
			}
		}

		public Command RegisterNowCommand
		{
			get
			{
				return this._registerNowCommand ?? (this._registerNowCommand = new Command(async () => await this.GetRegisterNow(), () => true));
			}
		}

		public Command LoginFacebookCommand
		{
			get
			{
				return this._facebookLoginCommand ?? (this._facebookLoginCommand = new Command(async () => await this.ExecuteFacebookLogin(), () => true));
			}
		}

		public Command LoginTwitterCommand
		{
			get { 
				return this._twitterLoginCommand ?? (this._twitterLoginCommand = new Command (
                        async () => await this.GetTwitterLogin (), () => true));
			}
		}

        public Command SignInWithAppleCommand
        {
            get
            {
                return _signInWithAppleCommand ?? (_signInWithAppleCommand = new Command(async () => await OnAppleSignInRequestAsync(), () => true));
            }
        }

        /// <summary>
        /// False when no platform service is registered, since the service may be null.
        /// </summary>
        public bool IsAppleSignInAvailable => _appleSignInService?.IsAvailable ?? false;

        public string RegisterText
        {
            get { return this._registerText; }
            set { SetProperty(ref this._registerText, value, "RegisterText"); }
        }

        public bool IsAdAvailable
        {
            get { return this._isAdAvailable; }
            set { SetProperty(ref this._isAdAvailable, value, "IsAdAvailable"); }
        }



        async Task OnAppleSignInRequestAsync()
        {
            // The native sign-in path requires an OS major version of 13 or later; older versions
            // open a browser page instead.
            if (DeviceInfo.Version.Major >= 13)
            {
                var account = await _appleSignInService.SignInAsync();
                // A null account ends the request with no further action. Otherwise the Apple flag
                // and the user id are stored before the login call.
                if (account != null)
                {
                    Settings.IsLoggedInWithApple = true;
                    await SecureStorage.SetAsync("appleUserId", account.UserId);
                    HandleAppleLoginAsync(account.Email, account.Token, string.Empty, string.Empty, account.UserId, "");
                }
            }
            else
            {
                Browser.OpenAsync("https://signin.example/api/AppleAuth");
            }
        }


        /// <summary>
        /// Builds the login model from the Apple tokens, using the ID token as the username when no
        /// user id is given. The name parameter only fills the registration first name.
        /// </summary>
        async Task HandleAppleLoginAsync(string email, string idToken, string refreshToken, string accessToken, string userID, string name = "") {
            IAccountService accountService = Resolver.Resolve<IAccountService>();

            AppleLoginModel appleLogin = new AppleLoginModel();
            appleLogin.Username = userID;
            appleLogin.Token = new AppleToken { AccessToken = accessToken, Email = email, IDToken = idToken, RefreshToken = refreshToken };
            if (string.IsNullOrEmpty(appleLogin.Username))
                appleLogin.Username = idToken;

            var account = JOjbectToDtoConverter.ConvertToAccount(await accountService.LoginWithAsync(appleLogin, new CancellationToken(false)));
            if (account.data != null)
            {

                Settings.BearerAccessToken = account.data.access_token;
                Settings.SkipRegistration = true;
                // need to set the local instance of settings too!
                QuaraToApp.QuaraToAppSettings.DidJustLogIn = true;
                QuaraToApp.QuaraToAppSettings.BearerAccessToken = account.data.access_token;
                QuaraToApp.QuaraToAppSettings.SkipRegistration = true;
                await QuaraToApp.LoadUserProfileGlobal();


                // On success, the token is stored in both settings stores and the profile is
                // loaded before the landing modal is popped.
                await QuaraToApp.LostOurNav.PopModalAsync(true);


            }
            else
            {
                var error = account.messages.Find(x => x.severity == "Error");
              
                // An Error with no text is treated as an Apple user with no account yet. The ID
                // token serves as both access token and secret for registration, and the user id
                // becomes the registration token. Any other failure does nothing further.
                if ((error != null) && (error.message == null)) {

                    OAuthResponse oauthResponse = new OAuthResponse();
                    oauthResponse.EmailAddress = email;
                    oauthResponse.AccessToken = idToken;
                    oauthResponse.Provider = "apple";
                    oauthResponse.Secret = idToken;
                    oauthResponse.FirstName = name;
                    oauthResponse.Id = userID;

                    // This task source lets the method wait until registration completes it. The
                    // steps are: pop the landing modal, push registration, await, pop
                    // registration, then go to the search page.
                    var tcs = new TaskCompletionSource<WhereToGoNext>();
                    await QuaraToApp.LostOurNav.PopModalAsync(true);

                    await QuaraToApp.LostOurNav.PushModalAsync<RegisterUserViewModel>(
                       (vm, page) =>
                       {
                           vm.TaskCompletionSource = tcs;
                           // Registration can also close itself early through this callback, which
                           // pops the top modal without a result.
                           vm.AfterAppleRegistrationAction = new Action(this.CloseAfterAppleRegistration);
                           vm.IsSocialLogin = true;
                           vm.FirstName = oauthResponse.FirstName;
                           vm.LastName = oauthResponse.LastName;
                           vm.EmailAddress = oauthResponse.EmailAddress;
                           vm.Provider = oauthResponse.Provider;
                           vm.Token = oauthResponse.Id;
                           vm.Secret = oauthResponse.Secret;
                       },
                       animated: true);

                    await tcs.Task;

                    await QuaraToApp.LostOurNav.PopModalAsync(true);

                    PageFlows.GoToSearchPage();
                }
            }


        }


        void CloseAfterAppleRegistration()
        {
            QuaraToApp.LostOurNav.PopModalAsync(true);
        }
        async Task SkipLogin()
		{
            // When the landing screen was opened from another flow, skipping returns to that flow
            // rather than taking the normal skip path.
            if (GoBackToCurrentFlow == true) {
                TaskCompletionSource.TrySetResult(WhereToGoNext.BackToOriginalFlow);
            } else {
                TaskCompletionSource.TrySetResult(WhereToGoNext.Skip);
            }
		}

		async Task ExecuteQuaraToLoginCommand()
		{
            this.TaskCompletionSource.TrySetResult(WhereToGoNext.QuaraToLogin);
        }

        async Task GetRegisterNow()
		{
            this.TaskCompletionSource.TrySetResult(WhereToGoNext.Registration);
        }

        async Task ExecuteFacebookLogin()
		{
            this.TaskCompletionSource.TrySetResult(WhereToGoNext.FacebookLogin);
        }
		async Task GetTwitterLogin()
		{
            this.TaskCompletionSource.TrySetResult(WhereToGoNext.TwitterLogin);
        }
        public async Task CloseProviderWindow(ViewModelNavigation nav)
        {
            // On iOS the back action always runs. On Android it runs only once a non-empty bearer
            // token is stored, that is, after a successful login.
            Device.OnPlatform(iOS: () => QuaraToApp.GoBackAction.Invoke(), Android: () =>
            {
                if (QuaraToApp.QuaraToAppSettings.BearerAccessToken.Length > 0)
                    QuaraToApp.GoBackAction.Invoke();

            });


        }
		public override void OnViewAppearing()
		{
			base.OnViewAppearing();
			// When offline, the ad flag keeps its current value and no screen view is sent.
			if (!QuaraToApp.IsConnected) {
				return;
            }
            this.IsAdAvailable = true;
            GoogleAnalytics.Current.Tracker.SendView("LoginLandingMainPage");
        }
    }
}
