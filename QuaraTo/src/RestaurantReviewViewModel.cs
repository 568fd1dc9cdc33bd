using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// One review on a restaurant's detail page (CommonRestaurantBindings.ConvertToReviewsViewModel
    /// builds it; ReviewListingBehavior and ReviewListingStackLayout draw it). Its commands show the
    /// whole comment, mark it helpful, report it, follow its reviewer and open the reviewer's profile.
    /// </summary>
    public class RestaurantReviewViewModel : ViewModel
    {
        private List<string> _allergyFriendlyFor;
        private string _comment;
        private string _reviewerId;
        private string _reviewerLocation;
        private string _reviewerUserName;
        private string _profileImage;
        private string _followingUserText;
        private string _reviewMarkedHelpfulText;
        private string _reviewMarkedHelpfulDate;
        private string _reviewFlaggedText;
        private bool _isCommentAvailable;
        private bool _followingUser;
        private bool _reviewMarkedHelpful;
        private bool _reviewFlagged;
        private DateTime _date;
        private int _flaggedCount;
        private Command _viewUserProfileCommand;
        private Command _getMoreCommentTextCommand;
        private Command _followUserToggleCommand;
        private Command _markCommentHelpfulToggleCommand;
        private Command _reportCommentToggleCommand;

        /// <summary>
        /// Gets or sets the allergies the reviewer rated the restaurant for.
        /// </summary>
        public List<string> AllergyFriendlyFor
        {
            get { return _allergyFriendlyFor; }
            set { SetProperty(ref _allergyFriendlyFor, value); }
        }

        /// <summary>
        /// Gets the allergies rated for, as one line: ["Peanut", "Gluten"] gives "Peanut, Gluten".
        /// </summary>
        public string AllergyFriendlyForList
        {
            get { return AllergyFriendlyFor == null ? "" : string.Join(", ", AllergyFriendlyFor); }
        }

        /// <summary>
        /// Gets or sets the review's text.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        /// <summary>
        /// Gets or sets the reviewer's id.
        /// </summary>
        public string ReviewerId
        {
            get { return _reviewerId; }
            set { SetProperty(ref _reviewerId, value); }
        }

        /// <summary>
        /// Gets or sets where the reviewer lives.
        /// </summary>
        public string ReviewerLocation
        {
            get { return _reviewerLocation; }
            set { SetProperty(ref _reviewerLocation, value); }
        }

        /// <summary>
        /// Gets or sets the reviewer's user name.
        /// </summary>
        public string ReviewerUserName
        {
            get { return _reviewerUserName; }
            set { SetProperty(ref _reviewerUserName, value); }
        }

        /// <summary>
        /// Gets or sets the address of the reviewer's picture.
        /// </summary>
        public string ProfileImage
        {
            get { return _profileImage; }
            set { SetProperty(ref _profileImage, value); }
        }

        /// <summary>
        /// Gets or sets the follow button's text: "Following" or "Follow".
        /// </summary>
        public string FollowingUserText
        {
            get { return _followingUserText; }
            set { SetProperty(ref _followingUserText, value); }
        }

        /// <summary>
        /// Gets or sets the helpful button's text: "Thanked" or "Give Thanks".
        /// </summary>
        public string ReviewMarkedHelpfulText
        {
            get { return _reviewMarkedHelpfulText; }
            set { SetProperty(ref _reviewMarkedHelpfulText, value); }
        }

        /// <summary>
        /// Gets or sets when the signed-in user marked the review helpful; empty when not marked.
        /// </summary>
        public string ReviewMarkedHelpfulDate
        {
            get { return _reviewMarkedHelpfulDate; }
            set { SetProperty(ref _reviewMarkedHelpfulDate, value); }
        }

        /// <summary>
        /// Gets or sets the report button's text: "Reported" or "Report".
        /// </summary>
        public string ReviewFlaggedText
        {
            get { return _reviewFlaggedText; }
            set { SetProperty(ref _reviewFlaggedText, value); }
        }

        /// <summary>
        /// Gets or sets whether the review has a comment to show.
        /// </summary>
        public bool IsCommentAvailable
        {
            get { return _isCommentAvailable; }
            set { SetProperty(ref _isCommentAvailable, value); }
        }

        /// <summary>
        /// Gets or sets whether the signed-in user follows the reviewer.
        /// </summary>
        public bool FollowingUser
        {
            get { return _followingUser; }
            set { SetProperty(ref _followingUser, value); }
        }

        /// <summary>
        /// Gets or sets whether the signed-in user marked the review helpful.
        /// </summary>
        public bool ReviewMarkedHelpful
        {
            get { return _reviewMarkedHelpful; }
            set { SetProperty(ref _reviewMarkedHelpful, value); }
        }

        /// <summary>
        /// Gets or sets whether the review is reported.
        /// </summary>
        public bool ReviewFlagged
        {
            get { return _reviewFlagged; }
            set { SetProperty(ref _reviewFlagged, value); }
        }

        /// <summary>
        /// Gets or sets the review's date; with the restaurant and the reviewer it names the review.
        /// </summary>
        public DateTime Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value); }
        }

        /// <summary>
        /// Gets or sets how many times the review was reported.
        /// </summary>
        public int FlaggedCount
        {
            get { return _flaggedCount; }
            set { SetProperty(ref _flaggedCount, value); }
        }

        /// <summary>
        /// Gets the command that opens the reviewer's profile, read-only.
        /// </summary>
        public Command ViewUserProfileCommand
        {
            get { return _viewUserProfileCommand ?? (_viewUserProfileCommand = new Command(async () => await ExecuteViewUserProfileCommand())); }
        }

        /// <summary>
        /// Gets the command that shows the whole comment in the tapped label.
        /// </summary>
        public Command GetMoreCommentTextCommand
        {
            get { return _getMoreCommentTextCommand ?? (_getMoreCommentTextCommand = new Command<Label>(ExecuteGetMoreCommentTextCommand)); }
        }

        /// <summary>
        /// Gets the command that follows or unfollows the reviewer (parameter ReviewFollowUserControlsUpdate).
        /// </summary>
        public Command FollowUserToggleCommand
        {
            get { return _followUserToggleCommand ?? (_followUserToggleCommand = new Command<ReviewFollowUserControlsUpdate>(async (u) => await ExecuteFollowUserToggleCommand(u))); }
        }

        /// <summary>
        /// Gets the command that marks the review helpful or removes the mark (parameter: its label).
        /// </summary>
        public Command MarkCommentHelpfulToggleCommand
        {
            get { return _markCommentHelpfulToggleCommand ?? (_markCommentHelpfulToggleCommand = new Command<Label>(async (l) => await ExecuteMarkCommentHelpfulToggleCommand(l))); }
        }

        /// <summary>
        /// Gets the command that reports the review or withdraws the report (parameter: its label).
        /// </summary>
        public Command ReportCommentToggleCommand
        {
            get { return _reportCommentToggleCommand ?? (_reportCommentToggleCommand = new Command<Label>(async (l) => await ExecuteReportCommentToggleCommand(l))); }
        }

        /// <summary>
        /// The navigation of the main page's current section. The review is built by a static
        /// converter and knows no page, so it looks there, as QuaraToApp.GoBackToProfilePageNonModalAction does.
        /// </summary>
        static INavigation SectionNavigation()
        {
            var section = Device.RuntimePlatform == Device.Android ? QuaraToApp.mainPageAndroid?.Detail : QuaraToApp.exTabbedPage?.CurrentPage;
            return section?.Navigation;
        }

        /// <summary>
        /// The view model of the detail page on screen, which shows this review.
        /// </summary>
        static RestaurantDetailViewModel ShownOn()
        {
            return SectionNavigation()?.NavigationStack.LastOrDefault()?.BindingContext as RestaurantDetailViewModel;
        }

        /// <summary>
        /// A call worked when it answered and its first message, if any, is not an error.
        /// </summary>
        static bool Succeeded(JObject result)
        {
            var severity = (string)(result?["messages"] as JArray)?.FirstOrDefault()?["severity"];
            return result != null && (severity == null || !severity.StartsWith("error", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Runs an action that needs a signed-in user. Signed out, it raises the page's
        /// NeedToBeLoggedInWarning and sends nothing. One action runs at a time.
        /// </summary>
        async Task RunSignedIn(string warning, Func<RestaurantDetailViewModel, string, Task> action)
        {
            var shownOn = ShownOn();
            var token = QuaraToApp.QuaraToAppSettings.BearerAccessToken;
            if (string.IsNullOrEmpty(token))
            {
                shownOn?.NeedToBeLoggedInWarning?.Invoke(this, new MessageWarningEventArgs(AEMessageWarning.CredentialsRequiredWarning, 0, warning));
                return;
            }

            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                await action(shownOn, token);
            }
            catch (Exception ex)
            {
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reloads the signed-in profile, which keeps the users followed and the reviews reported.
        /// </summary>
        static async Task RefreshUserProfile(string token)
        {
            QuaraToApp.AEUserProfile = JOjbectToDtoConverter.ConvertToProfile(await Resolver.Resolve<IProfileService>().GetProfileAsync(token, "", CancellationToken.None));
        }

        async Task ExecuteViewUserProfileCommand()
        {
            try
            {
                await new ViewModelNavigation(SectionNavigation()).PushAsync<ProfileViewModel>((vm, page) =>
                {
                    vm.UserProfileByName = ReviewerUserName;
                });
            }
            catch (Exception ex)
            {
                GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The label shows the first 300 characters and "More..."; this puts the whole comment in
        /// its first span and drops the rest.
        /// </summary>
        void ExecuteGetMoreCommentTextCommand(Label commentLabel)
        {
            var spans = commentLabel?.FormattedText?.Spans;
            if (spans == null || spans.Count == 0)
            {
                return;
            }

            spans[0].Text = Comment;
            while (spans.Count > 1)
            {
                spans.RemoveAt(1);
            }
        }

        async Task ExecuteMarkCommentHelpfulToggleCommand(Label helpfulLabel)
        {
            await RunSignedIn("You need to be logged in to mark a review helpful.", async (shownOn, token) =>
            {
                var service = Resolver.Resolve<IReviewService>();
                var result = ReviewMarkedHelpful
                    ? await service.PostRemovePropsAsync(token, shownOn?.Restaurant?.Id, ReviewerUserName, Date, CancellationToken.None)
                    : await service.PostGivePropsAsync(token, shownOn?.Restaurant?.Id, ReviewerUserName, Date, CancellationToken.None);
                if (!Succeeded(result))
                {
                    return;
                }

                ReviewMarkedHelpful = !ReviewMarkedHelpful;
                ReviewMarkedHelpfulText = ReviewMarkedHelpful ? "Thanked" : "Give Thanks";
                ReviewMarkedHelpfulDate = ReviewMarkedHelpful ? DateTime.Now.ToString() : "";
                if (helpfulLabel != null)
                {
                    helpfulLabel.Text = ReviewMarkedHelpfulText;
                }
            });
        }

        async Task ExecuteReportCommentToggleCommand(Label reportLabel)
        {
            await RunSignedIn("You need to be logged in to report a review.", async (shownOn, token) =>
            {
                var service = Resolver.Resolve<IReviewService>();
                var result = ReviewFlagged
                    ? await service.PostUnFlagAsync(token, shownOn?.Restaurant?.Id, ReviewerUserName, Date, CancellationToken.None)
                    : await service.PostFlagAsync(token, shownOn?.Restaurant?.Id, ReviewerUserName, Date, CancellationToken.None);
                if (!Succeeded(result))
                {
                    return;
                }

                ReviewFlagged = !ReviewFlagged;
                FlaggedCount += ReviewFlagged ? 1 : -1;
                ReviewFlaggedText = ReviewFlagged ? "Reported" : "Report";
                if (reportLabel != null)
                {
                    reportLabel.Text = ReviewFlaggedText;
                }

                await RefreshUserProfile(token);
            });
        }

        /// <summary>
        /// Follows or unfollows the reviewer, then sets every review by the reviewer on the page,
        /// and each of their follow labels, to the new state.
        /// </summary>
        async Task ExecuteFollowUserToggleCommand(ReviewFollowUserControlsUpdate update)
        {
            await RunSignedIn("You need to be logged in to follow a user.", async (shownOn, token) =>
            {
                var service = Resolver.Resolve<IProfileService>();
                var result = FollowingUser
                    ? await service.PostUnfollowAsync(token, ReviewerUserName, CancellationToken.None)
                    : await service.PostFollowAsync(token, ReviewerUserName, CancellationToken.None);
                if (!Succeeded(result))
                {
                    return;
                }

                var following = !FollowingUser;
                var text = following ? "Following" : "Follow";
                var reviews = shownOn?.Restaurant?.Reviews ?? new List<RestaurantReviewViewModel>();
                foreach (var review in reviews.Where(r => r.ReviewerUserName == ReviewerUserName).Concat(new[] { this }))
                {
                    review.FollowingUser = following;
                    review.FollowingUserText = text;
                }

                List<Label> labels;
                if (update?.LabelList != null && update.LabelList.TryGetValue(update.ReviewUserName ?? ReviewerUserName, out labels))
                {
                    foreach (var label in labels)
                    {
                        label.Text = text;
                    }
                }

                await RefreshUserProfile(token);
            });
        }
    }
}
