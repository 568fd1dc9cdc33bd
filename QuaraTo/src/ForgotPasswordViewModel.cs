/*
 * Backs the password recovery screen. Submit checks that the e-mail address is non-empty and
 * contains an @, then asks the account service to send a recovery link. The outcome is reported
 * through the OK or warning message events. Validation errors are joined one per line into a
 * single warning. Done only completes the caller's TaskCompletionSource with Back, so leaving the
 * screen is up to whoever awaits it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Text;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;
using System.Threading;
using FFImageLoading.Work;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using QuaraTo.Models;
using Plugin.GoogleAnalytics;

namespace QuaraTo
{
		[ViewType(typeof(ForgotPasswordPage))]
	public class ForgotPasswordViewModel : ViewModel
	{
        IAccountService _accountService;

        string _emailAddress;

        Command _getSubmitCommand;
        Command _getDoneCommand;

        public TaskCompletionSource<WhereToGoNext> TaskCompletionSource { get; set; }
        public EventHandler<MessageEventArgs> GenericOKMessageToUser { get; set; }
        public EventHandler<MessageEventArgs> WarningMessageToUser { get; set; }

        public string EmailAddress
		{
			get{ return this._emailAddress; }
			set{ SetProperty (ref this._emailAddress, value, "EmailAddress"); }
		}

		public ForgotPasswordViewModel ()
		{
			// Resolved once, when the view model is created, and used by every submit.
			this._accountService = Resolver.Resolve<IAccountService> ();
		}

        public Command GetSubmitCommand
        {
            get
            {
                return this._getSubmitCommand ?? (this._getSubmitCommand = new Command(async () => await this.ExecuteSubmitCommand(), () => true));
            }
        }

        public Command GetCancelCommand
        {
            get
            {
                return this._getDoneCommand ?? (this._getDoneCommand = new Command(async () => await this.ExecuteDoneCommand(), () => true));
            }
        }

        public async Task ExecuteSubmitCommand()
        {
            IsBusy = true;
            var errors = this.CheckForErrors();                     // check for errors, ie correct information
            if (errors.Count == 0)
            {
                // The OK message is shown only when the request ran to completion with an answer;
                // a failed request (null) gets a warning instead.
                await _accountService.RecoverAsync(this.EmailAddress, new CancellationToken(false)).ContinueWith((r) =>
                {
                    // The continuation runs whether the request succeeded, faulted or was
                    // cancelled, so IsBusy is cleared in every case. Status is checked before
                    // Result, so a faulted request does not rethrow here. The message events are
                    // marshalled to the main thread because the continuation may run on another
                    // thread.
                    IsBusy = false;
                    if (r.Status == TaskStatus.RanToCompletion && r.Result != null)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            this.GenericOKMessageToUser.Invoke(this, new MessageEventArgs("Please check your e-mail for the password recovery link."));

                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() => this.WarningMessageToUser.Invoke(this, new MessageEventArgs("Password recovery was unsuccessful. Please check your e-mail address and try again.")));
                    }
                });
            }
            else
            {
                IsBusy = false;
                // Example: an empty address yields the single line "Please enter a valid Email
                // Address." followed by a newline.
                StringBuilder errorSB = new StringBuilder();
                foreach (string errorInd in errors)
                {
                    errorSB.Append(errorInd);
                    errorSB.Append("\n");
                }
                this.WarningMessageToUser.Invoke(this, new MessageEventArgs(errorSB.ToString()));
            }
        }

        public async Task ExecuteDoneCommand()
        {
            TaskCompletionSource.TrySetResult(WhereToGoNext.Back);
        }

        private List<string> CheckForErrors()
        {
            List<string> errors = new List<string>();

            // Only the presence of @ is checked: "a@" passes, while "abc" fails.
            if (string.IsNullOrEmpty(this.EmailAddress) || !this.EmailAddress.Contains("@"))          // If email is null or doesnt contain an @ its invalid
            {
                errors.Add("Please enter a valid Email Address.");
            }

            return errors;
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            GoogleAnalytics.Current.Tracker.SendView("ForgotPasswordPage");
        }
    }
}
