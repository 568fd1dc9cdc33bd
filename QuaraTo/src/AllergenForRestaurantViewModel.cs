/*
 * A bindable pair of an allergen name and a numeric average, each exposed through a property whose
 * setter goes through the ViewModel base's SetProperty.
 */
namespace QuaraTo
{
    public class AllergenForRestaurantViewModel : ViewModel 
    {
        private double _allergenAverage;
        private string _allergenName;
        public double AllergenAverage
        {
            get { return _allergenAverage; }
            set { SetProperty(ref _allergenAverage, value); }
        }
        public string AllergenName
        {
            get { return _allergenName; }
            set { SetProperty(ref _allergenName, value); }
        }
        public AllergenForRestaurantViewModel()
        {
        }

    }
}
