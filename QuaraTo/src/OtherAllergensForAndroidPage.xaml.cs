using QuaraTo.Base;

namespace QuaraTo
{
    /// <summary>
    /// Lists every allergen so the user can pick those not shown as tiles.
    /// </summary>
    public partial class OtherAllergensForAndroidPage : BaseView
    {
        /// <summary>
        /// Builds the page.
        /// </summary>
        public OtherAllergensForAndroidPage()
        {
            InitializeComponent();
        }
    }
}
