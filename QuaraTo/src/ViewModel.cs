using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuaraTo
{
    /// <summary>
    /// The base of the app's view models: it raises PropertyChanged for the bindings, and BaseView
    /// tells it when its page appears and disappears.
    /// </summary>
    public class ViewModel : IViewModel, INotifyPropertyChanged
    {
        private bool _isBusy;

        /// <summary>
        /// Raised when a bound property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the navigation service.
        /// </summary>
        public INavigationService NavigationService { get; set; }

        /// <summary>
        /// Gets or sets the navigation of the page this view model is bound to.
        /// </summary>
        public ViewModelNavigation Navigation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the view model is busy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        /// <summary>
        /// Called by BaseView when the page appears.
        /// </summary>
        public virtual void OnViewAppearing()
        {
        }

        /// <summary>
        /// Called by BaseView when the page disappears.
        /// </summary>
        public virtual void OnViewDisappearing()
        {
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value changes.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
