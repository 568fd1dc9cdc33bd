using QuaraTo.Base;

namespace QuaraTo
{
    /// <summary>
    /// Lists every allergen, those hidden from the tiles included, for the user to choose.
    /// </summary>
    public partial class OtherAllergensPage : BaseView
    {
        /// <summary>
        /// Builds the page from its XAML.
        /// </summary>
        public OtherAllergensPage()
        {
            InitializeComponent();
        }
    }
}
