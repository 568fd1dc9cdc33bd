/*
 * A bindable reward summary row: a name with integer Points and Count, each written through the
 * ViewModel base's SetProperty. Nothing here derives one value from another, so callers fill all
 * three.
 */
using Xamarin.Forms;

namespace QuaraTo
{
    public class RewardsAggregateViewModel : ViewModel
    {
        private string _name;
        private int _points;
        private int _count;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public int Points
        {
            get { return _points; }
            set { SetProperty(ref _points, value); }
        }
        public int Count
        {
            get { return _count; }
            set { SetProperty(ref _count, value); }
        }
        public RewardsAggregateViewModel()
        {
        }
    }
}
