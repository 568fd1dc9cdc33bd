/*
 * Lets view models drive a Xamarin.Forms INavigation without holding page references. Plain push
 * and pop calls pass straight through to the wrapped INavigation. The generic push overloads ask
 * ViewFactory for the page registered to a view-model type, so that type must be registered first.
 * RemoveAsync finds the page bound to a given view model and takes it off the stack.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuaraTo
{
    public class ViewModelNavigation
    {
        readonly INavigation _implementor;
        public ViewModelNavigation(INavigation implementor)
        {
            this._implementor = implementor;
        }
        public Task PushAsync(Page page, bool animated = true)
        {
            return this._implementor.PushAsync(page, animated);
        }

        public Task PushAsync<TViewModel>(bool animated = true)
            where TViewModel : ViewModel
        {
            return PushAsync<TViewModel>(null, animated);
        }

        public Task PushAsync<TViewModel>(System.Action<TViewModel, Page> activateAction, bool animated = true)
            where TViewModel : ViewModel
        {
            // ViewFactory.CreatePage throws InvalidOperationException for an unregistered
            // TViewModel, and a registered page that is not a Page reaches PushAsync as null.
            return this.PushAsync(ViewFactory.CreatePage(activateAction) as Page, animated);
        }

        public Task PopAsync(bool animated = true)
        {
            return this._implementor.PopAsync(animated);
        }

        public Task PopToRootAsync(bool animated = true)
        {
            return this._implementor.PopToRootAsync(animated);
        }

        public Task PushModalAsync(Page page, bool animated = true)
        {
            return this._implementor.PushModalAsync(page, animated);
        }

        public Task PushModalAsync<TViewModel>(bool animated = true)
            where TViewModel : ViewModel
        {
            return PushModalAsync<TViewModel>(null, animated);
        }

        public Task PushModalAsync<TViewModel>(System.Action<TViewModel, Page> activateAction, bool animated = true)
            where TViewModel : ViewModel
        {
            return this.PushModalAsync(ViewFactory.CreatePage(activateAction) as Page, animated);
        }

        public Task PopModalAsync(bool animated = true)
        {
            return this._implementor.PopModalAsync(animated);
        }

        public async Task RemoveAsync<TViewModel>(TViewModel viewModel, bool animated = true) where TViewModel : ViewModel
        {
            // Matches each page's BindingContext by reference, and only the first match is
            // handled.
            foreach (var page in _implementor.NavigationStack)
            {
                if (page.BindingContext == viewModel)
                {
                    // A page on top is popped first, so its removal animates like a back step; a
                    // page deeper in the stack is removed directly.
                    if (_implementor.NavigationStack[_implementor.NavigationStack.Count - 1] == page)
                    {
                        await PopAsync(animated);
                    }
                    page.BindingContext = null;
                    // A page popped just above is no longer in the stack to remove.
                    if (_implementor.NavigationStack.Contains(page))
                    {
                        _implementor.RemovePage(page);
                    }
                    // Returning straight after the change keeps the loop from enumerating the
                    // stack again once it has been modified.
                    return;
                }
            }
        }
    }
}
