/*
 * Base page type whose OnAppearing override only calls BaseView's; it adds no behaviour.
 */
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using QuaraTo.Base;
using Rg.Plugins.Popup.Extensions;

namespace QuaraTo
{
    public class RequireCredentialsBaseView : BaseView
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
