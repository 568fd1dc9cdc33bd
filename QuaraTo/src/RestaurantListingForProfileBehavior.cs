/*
 * Renders a list of restaurant view models as stacked, tappable rows inside this StackLayout.
 * Assigning ItemsSource runs the bindable property's change callback, which clears the stack and
 * builds one nested layout per item: an image, name and address lines, phone and a right-hand
 * arrow. Each row's tap sends that restaurant to the ProfileViewModel's SelectedRestaurantCommand,
 * so the binding context must be set before the list is assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Forms;
using FFImageLoading;
using QuaraTo;

namespace QuaraTo
{
/// <summary>
/// Builds one tappable row per restaurant directly into this stack, instead of using a templated
/// list.
/// </summary>
public class RestaurantListingForProfileBehavior : StackLayout
{
    /// <summary>
    /// Uses the generic Create overload with a null default; both callbacks cast the bindable
    /// object back to this control and forward to its instance methods, and propertyChanged runs
    /// after the new value is stored, so ItemsSourceChanged reads the new list through the getter.
    /// </summary>
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create<RestaurantListingForProfileBehavior, IList>(
            view => view.ItemsSource,
		   	default(IList),
            propertyChanged: (bindableObject, oldValue, newValue) =>
            {
                var control = (RestaurantListingForProfileBehavior)bindableObject;
                control.ItemsSourceChanged();
            },
            propertyChanging: (bindableObject, oldValue, newValue) =>
            {
                var control = (RestaurantListingForProfileBehavior)bindableObject;
                control.ItemsSourceChanging();
            });


    /// <summary>
    /// Refreshed from BindingContext on every rebuild and read only while wiring each row's tap
    /// command.
    /// </summary>
    private ProfileViewModel vm;
    /// <summary>
    /// Setting this wrapper goes through SetValue, so it fires the same callbacks as a binding
    /// does.
    /// </summary>
    public IList ItemsSource
    {
        get { return (IList)GetValue(ItemsSourceProperty); }
        set { SetValue(ItemsSourceProperty, value); }
    }

    private void ItemsSourceChanging()
    {

    }

    /// <summary>
    /// Rows are rebuilt only when a different list is assigned. Adding or removing items in the
    /// same list does not redraw.
    /// </summary>
    private void ItemsSourceChanged()
    {
        // BindingContext must already be a ProfileViewModel when a non-empty list arrives, because
        // each row's tap uses its command.
        vm = BindingContext as ProfileViewModel;
        // Clearing first drops the previous rows, so a null or empty list leaves the stack empty
        // rather than showing stale rows.
        this.Children.Clear();
        // Count is checked only after the null test, so a null list never reaches Count.
        if (ItemsSource != null && ItemsSource.Count > 0)
        {
            // Every item must be a RestaurantViewModel, or the cast throws.
            foreach (RestaurantViewModel restaurant in ItemsSource)
            {
                // DownsampleHeight matches the 65-unit display height, so images are decoded at
                // row size. They stay cached for one hour.
                var img = new CachedImage()
                {
                    Source = restaurant.RestaurantImage,
                    WidthRequest = 65,
                    HeightRequest = 65,
                    Aspect = Aspect.AspectFit,
                    CacheDuration = new TimeSpan(1,0,0),
                    DownsampleHeight = 65
                };


                // Name and distance are bold; the other text lines use the smaller 10-point size.
                var LblRestaurantName = new Label
                {
                    Text = restaurant.Description,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White,
                    FontSize = 14,
                };
                var LblAddress1 = new Label
				{
					Text =  restaurant.AddressLine1, 
                    TextColor = Color.White,
                    FontSize = 10,
				};
				var LblAddressCity = new Label
				{
					Text = restaurant.AddressCity, 
                    TextColor = Color.White,
                    FontSize = 10,
				};
				var LblAddressState = new Label
				{
					Text = restaurant.AddressState, 
                    TextColor = Color.White,
                    FontSize = 10,
				};

                var LblDistance = new Label
                {
                    Text = restaurant.DistanceToDisplay,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White,
                    FontSize = 10,
                };
                // The format pattern in braces is applied to PhoneToDisplay as the first argument.
                var LblPhone = new Label
                {
                    Text = string.Format("{0:(###) ###-####}", restaurant.PhoneToDisplay),
                    TextColor = Color.White,
                    FontSize = 10,
                };
				// City, state and distance sit side by side on one line under the first address
				// line.
				var CityStateDistanceStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
                    Children =
					{
						LblAddressCity, LblAddressState, LblDistance
					}

				};



                // Zero spacing keeps the name, address, city line and phone packed tightly as one
                // block.
                var NameAddressStack = new StackLayout
				{
					Spacing = 0,
                    Children =
					{
                        LblRestaurantName, LblAddress1, CityStateDistanceStack, LblPhone
					}
				};


				var ImageNameAddressStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						img,
						NameAddressStack
					},
				};


                // The outer row pads the content and sets the background, with the image and text
                // on the left and the arrow column pushed to the right edge by EndAndExpand.
                var itemStack = new StackLayout
				{
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(8,12,8,12),
                    BackgroundColor = Color.FromHex("255980"),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.Fill,
					Children =
					{
                        ImageNameAddressStack,
                        new StackLayout{
                            Children = {
                                new Label {
                                    Text = ">",
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                    TextColor = Color.White
                                }
                            },
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.Center
                        }
					}
				};
                var tapGestureRecognizer = new TapGestureRecognizer();
                // If BindingContext was not a ProfileViewModel, vm is null here and this line
                // throws a NullReferenceException.
                tapGestureRecognizer.Command = vm.SelectedRestaurantCommand;
                // The tapped row's own view model goes to the command, so it knows which
                // restaurant to open.
                tapGestureRecognizer.CommandParameter = restaurant;
                // The recognizer sits on the outer row, so a tap anywhere on it, including the
                // image or the arrow, runs the command.
                itemStack.GestureRecognizers.Add(tapGestureRecognizer);

                // Rows are appended in the list's enumeration order, so display order matches
                // ItemsSource.
                this.Children.Add(itemStack);
            }
        }
    }
}
}
