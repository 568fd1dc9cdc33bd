/*
 * Builds the review list for a restaurant directly as Xamarin.Forms controls inside the
 * StackLayout this behavior is attached to. Nothing is drawn when the behavior is attached. Each
 * time the layout's binding context changes, the handler clears the layout and, if the context is
 * a RestaurantViewModel with reviews, appends one vertical block per review. Each block holds the
 * reviewer header, the rated-for line, the date and comment, the action buttons and a divider.
 * Taps on these controls run commands exposed by each review view model, and the follow buttons
 * share one per-rebuild dictionary of labels keyed by reviewer name.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Xamarin.Forms;
namespace QuaraTo
{
    /// <summary>
    /// Review listing behavior.
    /// The behavior is used to programatically create reviews for each unique restaurant.
    /// Each review is created dynamically, based on the number of reviews that the above restaurant hash obtained from the backend.
    /// This is implemented due to restrictions in Forms, on how we could create reviews and add controls to the UI at runtime.The usual datatemplate will not be supported in this scenaio.
    /// </summary>
    public class ReviewListingBehavior : Behavior<StackLayout>
    {
        protected override void OnAttachedTo(StackLayout bindable)
        {
            base.OnAttachedTo(bindable);
            // The subscription is made once when the behavior is attached, and every later context
            // change runs a full rebuild rather than an update of existing controls.
            bindable.BindingContextChanged += (sender, e) =>
            {
                // Any exception during the rebuild is caught and ignored, so rows appended before
                // it stay in the layout and the remaining reviews are not built.
                try
                {
                    var stackLayout = (StackLayout)sender;
                    // The as-cast yields null for any other context type, in which case only the
                    // clearing below takes effect.
                    var restaurantVM = stackLayout.BindingContext as RestaurantViewModel;

                    // this happens when there are no reviews for a restaurant, we clear the children if any from previously shown items
                    if (stackLayout.Children.Count > 0)
                    {
                        // Clearing on every context change keeps the previous context's rows from
                        // piling up under the new ones.
                        stackLayout.Children.Clear();
                    }

                    // All three checks must pass before any row is built, so a null list and an
                    // empty list both leave the layout empty.
                    if(restaurantVM != null && restaurantVM.Reviews != null && restaurantVM.Reviews.Count>0)
                    {
                        // Maps each reviewer name to every follow label created in this rebuild,
                        // so several reviews by the same reviewer share one list; it is rebuilt
                        // from scratch on each context change.
                        var allFollowingUserLabels = new Dictionary<string, List<Label>>();
                        // The loop variable is an explicit cast, so an item of another type throws
                        // here and ends the rebuild through the catch.
                        foreach (RestaurantReviewViewModel review in restaurantVM.Reviews)
                        {
                            // Horizontal header row holding the avatar and the name and location
                            // column; the profile tap is attached to this whole row.
                            var borderRow = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 5
                            };                          
                           
                            // Avatar is requested at 40 by 40, decoded at view size and cropped to
                            // a circle with a 2-unit white border.
                            borderRow.Children.Add(new CachedImage
                            {
                                Source = review.ProfileImage,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center, WidthRequest =40,
                                HeightRequest = 40, BackgroundColor = Color.Transparent,
                                DownsampleToViewSize = true,
                                BitmapOptimizations = true, Aspect = Aspect.AspectFill,
                                Transformations = new List<ITransformation> {
                                new CircleTransformation(){BorderHexColor = Color.White.ToHex(),BorderSize=2}
                                }
                            });

                            borderRow.Children.Add(new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                HorizontalOptions = LayoutOptions.Start,
                                Children =
                                {
                                    new Label
                                    {
                                        Text = review.ReviewerUserName,
                                        TextColor = Color.FromHex("003663"),
                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                        FontAttributes = FontAttributes.Bold
                                    },
                                    new Label
                                    {
                                        Text = review.ReviewerLocation,
                                        TextColor = Color.FromHex("003663"),
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                    },
                                }

                            });
                            // The recognizer sits on the row, not on a single child, so a tap on
                            // the image or either label opens the profile; no command parameter is
                            // passed.
                            var profileTap = new TapGestureRecognizer { Command = review.ViewUserProfileCommand };
                            borderRow.GestureRecognizers.Add(profileTap);

                            // Wraps the header row in a vertical stack so it lines up with the
                            // other sections of the review block.
                            var reviewerRow = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Spacing = 2,
                                Children = { borderRow }
                            };

                            // Shows a fixed caption above the review's allergy-friendly list, the
                            // list in bold.
                            var ratedForRow = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Spacing = 2,
                                Children =
                                {
                                    new Label
                                    {
                                        Text = "Rated For: ",
                                        TextColor = Color.FromHex("003663"),
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                    },
                                    new Label
                                    {
                                        Text = review.AllergyFriendlyForList,
                                        TextColor = Color.FromHex("003663"),
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                        FontAttributes = FontAttributes.Bold
                                    }
                                }
                            };

                            // The comment is built from spans so a truncated comment can carry a
                            // differently coloured trailing marker in the same label.
                            var commentTextLabel = new Label();
                            var formattedString = new FormattedString();
                            // we will only show 300 characters from the start to avoid the layout isssues while listing reviews
                            if (review.Comment.Length > 300)
                            {
                                // Example: a 450-character comment shows characters 0 to 299
                                // followed by a blue "More..." span; a comment of exactly 300
                                // characters takes the else branch and is shown whole.
                                formattedString.Spans.Add(new Span { Text = review.Comment.Substring(0, 300), ForegroundColor = Color.FromHex("003663"), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });

                                formattedString.Spans.Add(new Span { Text = "   More...", ForegroundColor = Color.Blue, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });

                            }
                            else
                            {
                                formattedString.Spans.Add(new Span { Text = review.Comment, ForegroundColor = Color.FromHex("003663"), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
                            }
                            commentTextLabel.FormattedText = formattedString;
                            // The label itself is the command parameter, and the tap is attached
                            // whatever the comment length, so short comments also raise the
                            // command.
                            var tap = new TapGestureRecognizer { Command = review.GetMoreCommentTextCommand, CommandParameter = commentTextLabel };
                            commentTextLabel.GestureRecognizers.Add(tap);

                            var timeDateRow = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Spacing = 2,
                                Padding = new Thickness(0, 0, 0, 15),
                                Children =
                        {
                            new Label
                            {
                                // Formats as full month name, two-digit day and four-digit year,
                                // using the current culture's month names.
                                Text = $"{review.Date:MMMM dd, yyyy}",
                                TextColor = Color.FromHex("003663"),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                FontAttributes = FontAttributes.Bold
                            },
                            commentTextLabel

                        }
                            };

                            // Stays empty for the logged-in user's own reviews but is still added
                            // to the review block below.
                            var options = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Start, Spacing = 10 };

                            // Add the Follow User, Mark Review Helpful and Report Review options to all reviews for the restaurant,except for the reviewer

                            if (Settings.LoggedInUserName != review.ReviewerUserName)
                            {
                                List<Label> followingUserLabels;
                                // The first review by a reviewer creates and registers the list;
                                // later reviews by that reviewer append to the same list, so two
                                // reviews by one reviewer give a list of two labels.
                                if (!allFollowingUserLabels.TryGetValue(review.ReviewerUserName, out followingUserLabels))
                                {
                                    followingUserLabels = new List<Label>();
                                    allFollowingUserLabels.Add(review.ReviewerUserName, followingUserLabels);
                                }
                                // The label text is copied once from the view model rather than
                                // bound, so later changes must be written to the label objects
                                // directly.
                                var followText = new Label { TextColor = Color.White, VerticalOptions = LayoutOptions.Center, FontSize = 12 }; followText.Text = review.FollowingUserText; followingUserLabels.Add(followText);
                                var followUser = new Frame { HasShadow = false, BackgroundColor = Color.FromHex("B81920"), HorizontalOptions = LayoutOptions.FillAndExpand, Padding = 2, HeightRequest = 40, Content = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { new Image { Source = "share4icon256_white",VerticalOptions=LayoutOptions.Center, HeightRequest=20, WidthRequest=20}, followText } } };
                                // The parameter carries the reviewer name together with the whole
                                // shared dictionary, so the command receives the labels of every
                                // reviewer in this listing, not only this one.
                                followUser.GestureRecognizers.Add(new TapGestureRecognizer { Command = review.FollowUserToggleCommand, CommandParameter = new ReviewFollowUserControlsUpdate() { ReviewUserName = review.ReviewerUserName, LabelList = allFollowingUserLabels} });

                                var markReviewHelpfulText = new Label { TextColor = Color.White, VerticalOptions = LayoutOptions.Center, FontSize = 12 }; markReviewHelpfulText.Text = review.ReviewMarkedHelpfulText;
                                var markReviewHelpful = new Frame { HasShadow = false, BackgroundColor = Color.FromHex("B81920"), HorizontalOptions = LayoutOptions.FillAndExpand, Padding = 2, HeightRequest = 40, Content = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { new Image { Source = "helpful", VerticalOptions = LayoutOptions.Center, HeightRequest = 20, WidthRequest = 20 }, markReviewHelpfulText } } };
                                // The helpful and report buttons pass only their own text label,
                                // unlike the follow button.
                                markReviewHelpful.GestureRecognizers.Add(new TapGestureRecognizer { Command = review.MarkCommentHelpfulToggleCommand, CommandParameter = markReviewHelpfulText });

                                var reviewFlaggedText = new Label { TextColor = Color.White, VerticalOptions = LayoutOptions.Center, FontSize = 12 }; reviewFlaggedText.Text = review.ReviewFlaggedText;
                                var reviewReport = new Frame { HasShadow = false, BackgroundColor = Color.FromHex("B81920"), HorizontalOptions = LayoutOptions.FillAndExpand, Padding = 2, HeightRequest = 40, Content = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { new Image { Source = "report", VerticalOptions = LayoutOptions.Center,HeightRequest=20,WidthRequest=20 }, reviewFlaggedText } } };
                                reviewReport.GestureRecognizers.Add(new TapGestureRecognizer { Command = review.ReportCommentToggleCommand, CommandParameter = reviewFlaggedText });

                                options.Children.Add(followUser);
                                options.Children.Add(markReviewHelpful);
                                options.Children.Add(reviewReport);

                            }
                            // Two-unit divider in the restaurant's border colour closes each
                            // review block.
                            var horizontalLine = new BoxView { BackgroundColor = restaurantVM.RestaurantBorderColor, HeightRequest = 2 };

                            // A review whose IsCommentAvailable is false is still fully built and
                            // added, only hidden.
                            var reviewRow = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Padding = 8,
                                Spacing = 10,
                                IsVisible = review.IsCommentAvailable,
                                Children = { reviewerRow, ratedForRow, timeDateRow, options, horizontalLine }
                            };
                            // Blocks are appended in the order of the Reviews collection.
                            stackLayout.Children.Add(reviewRow);
                        }
                    }
                }
                catch (Exception)
                {
                }      
                
            };
        }
    }
}
