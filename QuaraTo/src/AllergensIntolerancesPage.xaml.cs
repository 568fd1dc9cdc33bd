/*
 * Popup page that, when shown, waits for its view model to load allergens and then resizes itself.
 */
using System;
using QuaraTo;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuaraTo
{
    public partial class AllergensIntolerancesPage : PopupPage
    {
        public AllergensIntolerancesPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // A BindingContext of another type makes the cast null and this call throw.
            await (BindingContext as AllergensIntolerancesViewModel).LoadAllergens();
            HeightRequest = Height * .5;
            WidthRequest = Width * .8;
            InvalidateMeasure();
        }
    }
}
