/*
 * Plain allergen record holding an id, name, display order and a Xamarin.Forms file image.
 */
using Xamarin.Forms;

namespace QuaraTo
{
    public class AllergenModel_Old
    {
        public int Id { get; set; }
        public string AllergenName { get; set; }
        public int DisplayOrder { get; set; }
        public FileImageSource AllergenImage { get; set; }
    }
}
