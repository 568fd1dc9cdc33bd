/*
 * Turns a bound list of review view models into a vertical stack of review cards, one per item, in
 * list order. A new ItemsSource value fires the property-changed callback, which clears every
 * child and builds all cards again. Nothing watches the list itself, so adding to or removing from
 * the same list instance changes nothing on screen. Each card is assembled from nested stacks and
 * labels filled from one RestaurantReviewViewModel, and its taps are wired to that item's own
 * commands. Where a command needs to update text, the label it should change is passed as the
 * command parameter, so the view model and the card share those label objects.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using System.Collections.Generic;
using FFImageLoading.Transformations;
using FFImageLoading.Forms;
using FFImageLoading.Work;

namespace QuaraTo
{
    /// <summary>
    /// Shows each review as a card. A card holds the reviewer's photo, name and location, the
    /// rated-for line, the date and comment, and helpful and report buttons for reviews written by
    /// other users.
    /// </summary>
    public class ReviewListingStackLayout : StackLayout
    {
        /// <summary>
        /// Bound one-way with a null default. No validation callback is given, so any IList,
        /// including null, is accepted. The fifth argument is the changed callback and the sixth
        /// the changing callback. Both ignore the old and new values passed in and work from the
        /// ItemsSource property instead.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create<ReviewListingStackLayout, IList>(
           view => view.ItemsSource, null, BindingMode.OneWay, null,
           (bindableObject, oldValue, newValue) => ((ReviewListingStackLayout)bindableObject).ItemsSourceChanged(),
           (bindableObject, oldValue, newValue) => ((ReviewListingStackLayout)bindableObject).ItemsSourceChanging()
       );

        /// <summary>
        /// Every element must be a RestaurantReviewViewModel. The rebuild loop casts each one, and
        /// an element of any other type throws InvalidCastException partway through. The cards
        /// built before that element stay in place.
        /// </summary>
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Runs before a new value is stored and does nothing, so all rebuilding happens in
        /// ItemsSourceChanged after the change.
        /// </summary>
        void ItemsSourceChanging()
        {

        }

        /// <summary>
        /// Each card stacks five parts from top to bottom: the photo-and-name row, the rated-for
        /// lines, the date and comment, the helpful and report row, and a closing bar.
        /// </summary>
        void ItemsSourceChanged()
        {
            // Every change of ItemsSource discards all cards and builds them again from the start.
            Children.Clear();
            // A null or empty list leaves the layout with no children, because the clear above has
            // already run.
            if (ItemsSource != null && ItemsSource.Count > 0)
            {
                foreach (RestaurantReviewViewModel reviewItem in ItemsSource)
                {
                    // A horizontal row with the round photo first and the name column to its
                    // right, 5 units apart.
                    var listingStack = new StackLayout();
                    listingStack.Spacing = 5;
                    listingStack.Orientation = StackOrientation.Horizontal;

                    // The profile photo is decoded at its 40x40 view size and cut to a circle with
                    // a 1-pixel white border.
                    listingStack.Children.Add(new CachedImage()
                    {
                        Source = reviewItem.ProfileImage,
                        Aspect = Aspect.AspectFill,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = 40,
                        HeightRequest = 40,
                        DownsampleToViewSize = true,
                        BitmapOptimizations=true,
                        BackgroundColor=Color.Transparent,
                        Transformations = new List<ITransformation>
                        {
                            new CircleTransformation()
                            {
                                BorderHexColor = Color.White.ToHex(),
                                BorderSize = 1
                            }
                        }
                    });

                    // Name above location, and only the name is bold and medium-sized.
                    var userStack = new StackLayout();
                    userStack.Orientation = StackOrientation.Vertical;
                    userStack.HorizontalOptions = LayoutOptions.Start;
                    userStack.Children.Add(new Label
                    {
                        Text = reviewItem.ReviewerUserName,
                        TextColor = Color.FromHex("003663"),
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        FontAttributes=FontAttributes.Bold
                    });
                    userStack.Children.Add(new Label
                    {
                        Text = reviewItem.ReviewerLocation,
                        TextColor = Color.FromHex("003663"),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    });
                    listingStack.Children.Add(userStack);

                    // Tapping anywhere in the photo-and-name row runs the reviewer's
                    // ViewUserProfileCommand.
                    var tapped = new TapGestureRecognizer();
                    // No CommandParameter is set, so the command receives null and must take its
                    // reviewer from the item that owns it.
                    tapped.Command = reviewItem.ViewUserProfileCommand;
                    listingStack.GestureRecognizers.Add(tapped);

                    // Holds only the photo-and-name row, giving that row its own slot in the card.
                    var mainUserStack = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 2 };
                    mainUserStack.Children.Add(listingStack);

                // Vertical, so the rated-for value sits under the "Rated For: " label rather than
                // beside it.
                var mealTypeUserStack = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 2 };

                    var ratedForLabel = new Label
                    {
                        Text = "Rated For: ",
                        TextColor = Color.FromHex("003663"),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    };
                    var mealType = new Label
                    {
                        Text = reviewItem.AllergyFriendlyForList,
                        TextColor = Color.FromHex("003663"),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        FontAttributes = FontAttributes.Bold
                    };

                mealTypeUserStack.Children.Add(ratedForLabel);
                mealTypeUserStack.Children.Add(mealType);

                    var comment = new StackLayout();
                    comment.Orientation = StackOrientation.Vertical;
                    comment.Spacing = 2;
                    // The 15-unit bottom padding adds space between the comment and the button row
                    // below it, on top of the card's own spacing of 10.
                    comment.Padding = new Thickness(0,0,0,15);

                var reviewCommentTxt = new Label();
                    // Spans let the truncated text and the blue "More..." marker share one label.
                    // Comment must not be null, since its Length is read with no check first.
                    var fs = new FormattedString();
                        // Comments over 300 characters show their first 300 characters plus a
                        // "More..." span. A comment of exactly 300 characters is shown in full.
                        if (reviewItem.Comment.Length > 300)
                        {

                            // For a 450-character comment this span holds characters 0 to 299, and
                            // the remaining 150 are left out of the label.
                            fs.Spans.Add(new Span
                            {
                                Text = reviewItem.Comment.Substring(0, 300),
                                ForegroundColor = Color.FromHex("003663"),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            });
                            fs.Spans.Add(new Span
                            {
                                Text = "   More...",
                                ForegroundColor = Color.Blue,
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            });

                        }
                        else
                        {
                            fs.Spans.Add(new Span
                            {
                                Text = reviewItem.Comment,
                                ForegroundColor = Color.FromHex("003663"),
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                            });
                        }
                    reviewCommentTxt.FormattedText = fs;



                    // The label itself is the parameter, so the command can change its text. The
                    // tap is attached whatever the comment length.
                    var reviewSeeMoreBtn = new TapGestureRecognizer();
                    // The command comes from the same review item, so each card's comment tap acts
                    // on its own review.
                    reviewSeeMoreBtn.Command = reviewItem.GetMoreCommentTextCommand;
                    reviewSeeMoreBtn.CommandParameter = reviewCommentTxt;

                    // The tap is on the comment label alone, so tapping the date above it does
                    // nothing.
                    reviewCommentTxt.GestureRecognizers.Add(reviewSeeMoreBtn);


                    // Shows the month name, a two-digit day and a four-digit year, formatted with
                    // the current culture.
                    comment.Children.Add(new Label
                    {
                        Text = string.Format("{0:MMMM dd, yyyy}", reviewItem.Date),
                        TextColor = Color.FromHex("003663"),
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        FontAttributes=FontAttributes.Bold
                    });
                    comment.Children.Add(reviewCommentTxt);


                    // Both frames use FillAndExpand, so they share the row's spare width between
                    // them.
                    var options = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 10,
                        VerticalOptions=LayoutOptions.Start
                    };

                    // Users cannot mark their own reviews helpful or report them. For those
                    // reviews this row stays empty but keeps its place in the card.
                    if (Settings.LoggedInUserName != reviewItem.ReviewerUserName)
                    {
                        // The check above compares names as exact, case-sensitive strings, so
                        // "user1" and "User1" count as different users and get the buttons. If
                        // both values are null they are equal, and no buttons are shown. This
                        // label's text is read once at build time and is not bound, so later
                        // changes to ReviewMarkedHelpfulText do not reach it.
                        var reviewHelpfulTxt = new Label
                        {
                            TextColor = Color.White,
                            VerticalOptions=LayoutOptions.Center,
                            FontSize=12
                        };
                        reviewHelpfulTxt.Text = reviewItem.ReviewMarkedHelpfulText;

                        // A red frame 40 units high, with the 20x20 "helpful" icon and the label
                        // centred side by side and its shadow turned off.
                        var helpfulFrame = new Frame
                        {
                            BackgroundColor = Color.FromHex("B81920"),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = 2,
                            HeightRequest=40,
                            HasShadow=false,
                            Content = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.Center,
                                Children =
                                {
                                    new Image
                                    {
                                        Source="helpful",
                                        VerticalOptions=LayoutOptions.Center,
                                        HeightRequest=20,
                                        WidthRequest=20
                                    },
                                    reviewHelpfulTxt
                                }
                            }
                        };
                        // The command receives the label so it can update the helpful text after a
                        // toggle.
                        var helpfulTapGestureRecognizer = new TapGestureRecognizer();
                        // A toggle command from this review item. The tap is on the whole frame,
                        // not just the label.
                        helpfulTapGestureRecognizer.Command = reviewItem.MarkCommentHelpfulToggleCommand;
                        helpfulTapGestureRecognizer.CommandParameter = reviewHelpfulTxt;
                        helpfulFrame.GestureRecognizers.Add(helpfulTapGestureRecognizer);

                        var reviewFlaggedTxt = new Label
                        {
                            TextColor = Color.White,
                            VerticalOptions = LayoutOptions.Center,
                            FontSize = 12
                        };
                        // Read once, like the helpful text, with no binding to the view model.
                        reviewFlaggedTxt.Text = reviewItem.ReviewFlaggedText;

                        // Built the same way as the helpful frame, but with the "report" icon.
                        var reportFrame = new Frame
                        {
                            BackgroundColor = Color.FromHex("B81920"),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = 2,
                            HeightRequest = 40,
                            HasShadow = false,
                            Content = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.Center,
                                Children =
                                {
                                    new Image
                                    {
                                        Source="report",
                                        VerticalOptions=LayoutOptions.Center,
                                        HeightRequest=20,
                                        WidthRequest=20
                                    },
                                    reviewFlaggedTxt

                                }
                            }
                        };
                        // The report label is passed in the same way, so the flagged text can
                        // change on a toggle.
                        var reportCommentTapGestureRecognizer = new TapGestureRecognizer();
                        reportCommentTapGestureRecognizer.Command = reviewItem.ReportCommentToggleCommand;
                        reportCommentTapGestureRecognizer.CommandParameter = reviewFlaggedTxt;
                        reportFrame.GestureRecognizers.Add(reportCommentTapGestureRecognizer);

                        // Helpful sits on the left and report on the right.
                        options.Children.Add(helpfulFrame);
                        options.Children.Add(reportFrame);

                    }
                    // A light bar closes each card and separates it from the next.
                    var horizontalLine = new BoxView
                    {
                        BackgroundColor = Color.FromHex("#DCEDF8"),
                        HeightRequest = 2
                    };


                    // A card whose IsCommentAvailable is false is still built in full, only
                    // hidden.
                    var card = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Spacing = 10,
                        Padding = 8,
                        IsVisible = reviewItem.IsCommentAvailable,
                        Children = { mainUserStack, mealTypeUserStack, comment, options, horizontalLine }
                    };

                    // Cards go in as they are built, in ItemsSource order, so the first item is at
                    // the top.
                    Children.Add(card);

                }

            }
        }
    }
}
