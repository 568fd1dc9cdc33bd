/*
 * Holds the display data for one restaurant link: its title, its address, its position in a list
 * and two flags. Every property stores its value through SetProperty, with no checks or defaults
 * beyond the type's own.
 */
namespace QuaraTo
{
    public class RestaurantLinksViewModel : ViewModel
    {
        string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        string _url;
        public string Url
        {
            get { return _url; }
            set { SetProperty(ref _url, value); }
        }

        /// <summary>
        /// Starts at 0, so links left unset all share the same position.
        /// </summary>
        int _sortOrder;
        public int SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value); }
        }

        bool _isPreferredPartner;
        public bool IsPreferredPartner
        {
            get { return _isPreferredPartner; }
            set { SetProperty(ref _isPreferredPartner, value); }
        }

        bool _advanced;
        public bool Advanced
        {
            get { return _advanced; }
            set { SetProperty(ref _advanced, value); }
        }
    }
}
