/*
 * Pairs view-model types with page types and builds a page with its view model bound to it.
 * Register records a pairing and adds the view model to the resolved dependency container.
 * CreatePage then looks up the page type, builds or reuses the pair, attaches navigation, runs the
 * caller's initialiser and sets the binding context. When EnableCache is on, pairs stay in a
 * static cache keyed by type names until ClearCache runs.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace QuaraTo
{
    public static class ViewFactory
    {
        static readonly Dictionary<Type, Type> TypeDictionary = new Dictionary<Type, Type>();
        static readonly Dictionary<string, Tuple<IViewModel, object>> PageCache = new Dictionary<string, Tuple<IViewModel, object>>();
        public static bool EnableCache { get; set; }

        /// <summary>
        /// If no IDependencyContainer resolves, only the type pairing is recorded, and CreatePage
        /// later builds the view model with Activator. A later Register for the same view model
        /// replaces its page type.
        /// </summary>
        public static void Register<TView, TViewModel>(Func<IResolver, TViewModel> func = null)
            where TView : class
            where TViewModel : class, IViewModel
        {
            TypeDictionary[typeof(TViewModel)] = typeof(TView);
            var container = Resolver.Resolve<IDependencyContainer>();
            if (container != null)
            {
                if (func == null)
                {
                    container.Register<TViewModel, TViewModel>();
                }
                else
                {
                    container.Register(func);
                }
            }
        }

        public static object CreatePage(Type viewModelType, Action<object, object> initialiser = null, params object[] args)
        {
            Type pageType;
            if (TypeDictionary.ContainsKey(viewModelType))
            {
                pageType = TypeDictionary[viewModelType];
            }
            else
            {
                throw new InvalidOperationException("Unknown View for ViewModel");
            }

            object page;
            IViewModel viewModel;
            // Only short type names go into the key, e.g. "LoginViewModel:LoginPage", so
            // same-named types from different namespaces share one slot.
            var key = string.Format("{0}:{1}", viewModelType.Name, pageType.Name);
            // On a cache hit the stored page is returned as is, and args are not applied.
            if (EnableCache && PageCache.ContainsKey(key))
            {
                var cached = PageCache[key];
                viewModel = cached.Item1;
                page = cached.Item2;
            }
            else
            {
                viewModel = (Resolver.Resolve(viewModelType) ?? Activator.CreateInstance(viewModelType)) as IViewModel;
                page = Activator.CreateInstance(pageType, args);

                if (EnableCache)
                {
                    PageCache[key] = Tuple.Create(viewModel, page);
                }
            }

            // Set on every call, cache hits included, so a reused view model picks up the current
            // service.
            viewModel.NavigationService = Resolver.Resolve<INavigationService>();

            if (initialiser != null)
            {
                initialiser(viewModel, page);
            }

            if (page is BindableObject bo)
            {
                // Clearing first forces a binding-context change even when a cached page already
                // holds this same view model.
                bo.BindingContext = null;
                bo.BindingContext = viewModel;
            }

            var p = page as Page;
            // Only Page instances get a ViewModelNavigation; for other objects the view model
            // keeps whatever Navigation it already had.
            if (p != null)
                viewModel.Navigation = new ViewModelNavigation(p.Navigation);

            return page;
        }

        /// <summary>
        /// Wraps a typed initialiser by casting both arguments, so TPage must match the registered
        /// page's actual type or the cast throws when the initialiser runs.
        /// </summary>
        public static object CreatePage<TViewModel, TPage>(Action<TViewModel, TPage> initialiser = null, params object[] args)
                where TViewModel : class, IViewModel
        {
            Action<object, object> wrapper = (o1, o2) =>
            {
                if (initialiser != null)
                {
                    initialiser((TViewModel)o1, (TPage)o2);
                }
            };
            return CreatePage(typeof(TViewModel), wrapper, args);
        }

        public static void ClearCache()
        {
            if (PageCache != null)
            {
                PageCache.Clear();
            }
        }
    }
}
