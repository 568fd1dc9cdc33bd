/*
 * Code-behind for the search page. It gives SearchViewModel the allergens layout and a reference
 * to the page itself. It shows alerts for a missing search location, allergen errors and
 * connectivity issues, and opens ad links externally. On every size allocation, the allergens
 * content view is forced to lay out before the base handling runs.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using System;
using System.ComponentModel;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.GoogleAnalytics;
using Rg.Plugins.Popup.Extensions;
using QuaraTo.Base;

using Xamarin.Forms;

namespace QuaraTo
{
	public partial class SearchPage : BaseView
	{
		SearchViewModel vm;

		public SearchPage()
		{
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "");
		}
	
		protected override void OnSizeAllocated(double width, double height)
		{
			// Called before base.OnSizeAllocated, so the allergens content view is laid out again
			// on every size change, such as a rotation.
			QuaraToAllergensLayoutContentView.ForceLayout();

			base.OnSizeAllocated(width, height);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			vm = BindingContext as SearchViewModel;

			vm.QuaraToAllergensLayout = QuaraToAllergensLayout;
			// The view model gets the page itself as Root, alongside the allergens layout.
			vm.Root = this;

			vm.MissingSearchLocation += async (object o, MessageErrorEventArgs e) => {
				
				// Shows the description supplied by the view model's event.
				DisplayAlert("QuaraTo", e.Description, "OK");

			};

			vm.AllergensError += async (object o, MessageErrorEventArgs e) => {
				
				DisplayAlert("QuaraTo", e.Description, "OK");

			};

			adview.Navigating += (sender, e) =>
			{
				// There is no comparison with an ad source here; any navigation whose URL starts
				// with "http" is logged, opened in the device browser and cancelled in the view.
				if (e.Url.StartsWith("http"))
				{
					try
					{
						GoogleAnalytics.Current.Tracker.SendEvent("Ad Clicks", "click", "App Search Page Ad");
						Device.OpenUri(new Uri(e.Url));

					}
					catch (Exception ex)
					{
						GoogleAnalytics.Current.Tracker.SendException(ex.ToString(), false);
						Crashes.TrackError(ex);
					}
					e.Cancel = true;
				}
			};

			vm.ConnectivityIssueMessageToUser += async (object o, MessageEventArgs e) => {
				if  ( e != null )
				{
					// A fixed message is shown; the event's own text is not used.
					DisplayAlert("QuaraTo", "Unable to connect to QuaraTo", "OK");
				}
			};


		}

	}
}
