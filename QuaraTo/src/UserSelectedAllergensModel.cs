/*
 * Holds an allergen collection; the constructor leaves Allergens null until a caller assigns one.
 */
using System.Collections.ObjectModel;

namespace QuaraTo
{
    public class UserSelectedAllergensModel
    {
        public ObservableCollection<AllergenModel> Allergens { get; set; }
        public UserSelectedAllergensModel()
        {

        }
    }
}
