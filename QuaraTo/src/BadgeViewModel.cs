/*
 * Holds a badge's name, label, description and image string for binding, each written through the
 * ViewModel base's SetProperty.
 */
using Xamarin.Forms;

namespace QuaraTo
{
    public class BadgeViewModel : ViewModel
    {
        private string _id;
        private string _name;
        private string _label;
        private string _description;
        private string _image;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public string Image
        {
            get { return _image; }
            set { SetProperty(ref _image, value); }
        }

        /// <summary>
        /// The override only calls the base implementation, so appearing behaves as for any other
        /// ViewModel.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
        }
    }
}
