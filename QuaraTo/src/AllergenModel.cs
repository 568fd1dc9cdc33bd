/*
 * Allergen record with an id, name and sort order; only selected stores its value through the
 * inherited ViewModel SetProperty.
 */
namespace QuaraTo
{
    public class AllergenModel : ViewModel
    {
        public string _id { get; set; }
        public string name { get; set; }
        public int order { get; set; }
        private bool _selected;
        public bool selected
        { 
            get => _selected;
            set => SetProperty(ref _selected, value); 
        }
    }
}
