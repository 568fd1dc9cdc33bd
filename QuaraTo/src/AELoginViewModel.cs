/*
 * Backs the username-and-password login screen. The login command sends the entered credentials
 * through the account service and turns the JSON reply into an account object. On success it
 * stores the bearer token in both the persisted Settings and the in-memory app settings, then
 * loads the user profile. The screen's outcome reaches the caller by completing the
 * TaskCompletionSource that the caller sets before showing the page. Login, skip, back and
 * forgot-password each complete it with a different WhereToGoNext value. Login failures do not
 * complete the task; they are raised through LoginFailure, which is invoked without a null check
 * and so must be assigned first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuaraTo.Models;
using ModernHttpClient;
using Newtonsoft.Json.Linq;
using Plugin.GoogleAnalytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;


namespace QuaraTo
{
    [ViewType(typeof(AELoginPage))]

    public class AELoginViewModel : ViewModel
    {
        string _status;
        /// <summary>
        /// Must be set by the caller before any command runs. Results go through TrySetResult, so
        /// only the first outcome counts and later ones are ignored.
        /// </summary>
        TaskCompletionSource<WhereToGoNext> _taskCompletionSource;

        public TaskCompletionSource<WhereToGoNext> TaskCompletionSource
        {
            get { return _taskCompletionSource; }
            set { _taskCompletionSource = value; }
        }

        public string Status
        {
            get { return _status; }
            private set { SetProperty(ref _status, value, "Status"); }
        }
        /// <summary>
        /// Captured at construction, so the view model must be created on a thread that has a
        /// synchronization context (normally the UI thread), or FromCurrentSynchronizationContext
        /// throws.
        /// </summary>
        readonly TaskScheduler _scheduler = TaskScheduler.FromCurrentSynchronizationContext();

        CancellationTokenSource _cancellationTokenSource;

        public EventHandler<MessageErrorEventArgs> LoginFailure { get; set; }
        public EventHandler<MessageEventArgs> ConnectivityIssueMessageToUser { get; set; }



        IAccountService _accountService;
        bool _isLoggedIn;
        string _userName;
        string _password;
        Command _getLoginCommand;
        Command _getSkipCommand;
        Command _getBackCommand;
        Command _getForgotPasswordCommand;

        CancellationToken cancellationToken;


        public string Username
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value, "Username"); }
        }
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value, "Password"); }
        }

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set { SetProperty(ref _isLoggedIn, value, "IsLoggedIn"); }
        }

        IAccountService AccountService
        {
            get
            {
                // Resolved on first use and cached for the life of the view model.
                return _accountService ?? (_accountService = Resolver.Resolve<IAccountService>());
            }
        }

        public Command LoginCommand
        {
            get
            {
                // Built once and cached so bindings see the same instance. Can-execute is always
                // true, so IsBusy is what stops two logins running at once.
                return _getLoginCommand ?? (_getLoginCommand = new Command(async () => await ExecuteLoginCommandAsync(), () => true));
            }
        }

        public async Task ExecuteLoginCommandAsync()
        {
            var cancellationToken = new CancellationToken(false);
            // A tap while a login is already in flight returns at once without reporting anything.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                //***** This is the the call that gets data from the WEB SERVICE
                var jsonResult = await AccountService.LoginAsync(this.Username, this.Password, cancellationToken);
                var account = JOjbectToDtoConverter.ConvertToAccount(jsonResult);
                // A non-null data block means the service accepted the credentials; otherwise the
                // reply's messages list explains the failure.
                if (account.data != null)
                {
                    IsBusy = false;

                    // The token goes to both the persisted Settings and the app's in-memory copy.
                    // The profile is loaded before the caller is released, so the search page
                    // finds a signed-in user.
                    Settings.BearerAccessToken = account.data.access_token;
                    Settings.LoggedInUserName = Username;

                    Settings.SkipRegistration = true;
                    QuaraToApp.QuaraToAppSettings.DidJustLogIn = true;
                    QuaraToApp.QuaraToAppSettings.BearerAccessToken = account.data.access_token;
                    QuaraToApp.QuaraToAppSettings.SkipRegistration = true;
                    await QuaraToApp.LoadUserProfileGlobal();

                    // Reached only after the profile has loaded; an exception in any earlier step
                    // goes to the catch block instead and the task stays pending.
                    _taskCompletionSource.TrySetResult(WhereToGoNext.SearchPage);

                }
                else
                {

                    IsBusy = false;
                    // The first message with severity "Error" supplies the code and description.
                    // If there is none, or it has no message body, the fixed code 100 and generic
                    // text are used.
                    var error = account.messages.Find(x => x.severity == "Error");
                    if (error != null && error.message != null)
                        LoginFailure.Invoke(this, new MessageErrorEventArgs(AEMessageError.LoginError, error.code, error.message.error_description));
                    else
                        LoginFailure.Invoke(this, new MessageErrorEventArgs(AEMessageError.LoginError, 100, "Login Unsuccessful! Please check your username and password."));


                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported to analytics and crash tracking, and the user gets the
                // fixed failure message.
                if (IsBusy)
                {
                    IsBusy = false;
                }
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
                LoginFailure.Invoke(this, new MessageErrorEventArgs(AEMessageError.LoginError, 100, "Login Unsuccessful! Please check your username and password."));
            }
        }







        public Command SkipCommand
        {
            get
            {
                return _getSkipCommand ?? (_getSkipCommand = new Command(async () => await ExecuteSkipCommand(), () => true));
            }
        }

        public async Task ExecuteSkipCommand()
        {
            // Skip, back and forgot-password only complete the caller's task; the actual
            // navigation is left to whoever awaits it.
            _taskCompletionSource.TrySetResult(WhereToGoNext.Skip);
        
        }

        public Command BackCommand
        {
            get
            {
                return _getBackCommand ?? (_getBackCommand = new Command(async () => await ExecuteBackCommand(), () => true));
            }
        }

        public async Task ExecuteBackCommand()
        {
            _taskCompletionSource.TrySetResult(WhereToGoNext.Back);
        
        }


        public Command GetForgotPasswordCommand
        {
            get
            {
                return _getForgotPasswordCommand ?? (_getForgotPasswordCommand = new Command(async () => await ExecuteForgotPasswordCommand(), () => true));
            }
        }

        public async Task ExecuteForgotPasswordCommand()
        {
            _taskCompletionSource.TrySetResult(WhereToGoNext.ForgotPasswordPage);
        }
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            // When offline, the page is told through an empty message and the screen-view
            // analytics hit is not sent.
            if (!QuaraToApp.IsConnected)
            {
                ConnectivityIssueMessageToUser.Invoke(this, new MessageEventArgs(""));
                return;
            }
            GoogleAnalytics.Current.Tracker.SendView("LoginMainPage");
        }
    }
}
