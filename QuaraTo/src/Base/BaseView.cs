/*
 * Base page that ties each view to a ViewModel held in its BindingContext. The constructor binds
 * the page's Navigation and IsBusy to the view model's properties of the same names, and the
 * appearing and disappearing overrides pass those lifecycle events on to the view model. The
 * bindings resolve against whatever BindingContext is assigned later.
 */
using System;
using Xamarin.Forms;
using System.Collections.Concurrent;
using System.Globalization;

namespace QuaraTo.Base
{
    public class BaseView : ContentPage
    {
        public BaseView()
        {
            SetBinding(
                Xamarin.Forms.VisualElement.NavigationProperty, 
                new Xamarin.Forms.Binding(
                    nameof(ViewModel.Navigation), 
                    Xamarin.Forms.BindingMode.Default, 
                    new NavigationConverter()
                )
            );

            SetBinding(
                Xamarin.Forms.Page.IsBusyProperty,
                new Xamarin.Forms.Binding(
                    nameof(ViewModel.IsBusy), 
                    Xamarin.Forms.BindingMode.Default
                )
            );
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A BindingContext of any other type is left alone, so the page still works without a
            // ViewModel.
            if(this.BindingContext is ViewModel )
            {
                ((ViewModel) BindingContext).OnViewAppearing();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (this.BindingContext is ViewModel)
            {
                ((ViewModel)BindingContext).OnViewDisappearing();
            }
        }
    }

    class NavigationConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // When the binding writes from the page back to the view model, the page's INavigation
            // is wrapped in a ViewModelNavigation.
            return new ViewModelNavigation((Xamarin.Forms.INavigation)value);
        }
    }
}
