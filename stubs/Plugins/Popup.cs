// Stand-in for the Rg.Plugins.Popup package (shared half): popup pages and the stack of those shown.
// The Android host stand-in shows the top of PopupNavigation.Instance.PopupStack and listens to Changed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
	/// <summary>
	/// A page shown above the current page.
	/// </summary>
	public class PopupPage : ContentPage
	{
	}
}

namespace Rg.Plugins.Popup.Services
{
	using Rg.Plugins.Popup.Pages;

	/// <summary>
	/// Keeps the stack of popup pages on screen.
	/// </summary>
	public class PopupNavigation
	{
		readonly List<PopupPage> stack = new List<PopupPage>();

		/// <summary>
		/// The one instance the app and the host use.
		/// </summary>
		public static PopupNavigation Instance { get; } = new PopupNavigation();

		/// <summary>
		/// The popup pages shown, bottom first; the last is on top.
		/// </summary>
		public IReadOnlyList<PopupPage> PopupStack => stack;

		/// <summary>
		/// Raised after a page was pushed or popped.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Shows the page on top of the stack; it gets its Appearing.
		/// </summary>
		public Task PushAsync(PopupPage page, bool animate = true)
		{
			stack.Add(page);
			Changed?.Invoke(this, EventArgs.Empty);
			page.SendAppearing();
			return Task.CompletedTask;
		}

		/// <summary>
		/// Removes the top page; it gets its Disappearing. Throws when the stack is empty.
		/// </summary>
		public Task PopAsync(bool animate = true)
		{
			if (stack.Count == 0)
			{
				throw new IndexOutOfRangeException("No popup page to pop.");
			}
			var page = stack[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			page.SendDisappearing();
			Changed?.Invoke(this, EventArgs.Empty);
			return Task.CompletedTask;
		}
	}
}

namespace Rg.Plugins.Popup.Extensions
{
	using Rg.Plugins.Popup.Pages;
	using Rg.Plugins.Popup.Services;

	/// <summary>
	/// Popup navigation reached from a page's INavigation.
	/// </summary>
	public static class NavigationExtensions
	{
		/// <summary>
		/// Pushes a popup page on PopupNavigation.Instance.
		/// </summary>
		public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
		{
			return PopupNavigation.Instance.PushAsync(page, animate);
		}

		/// <summary>
		/// Pops the top popup page from PopupNavigation.Instance.
		/// </summary>
		public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
		{
			return PopupNavigation.Instance.PopAsync(animate);
		}
	}
}
