/*
 * A bindable reward entry of a name and integer Points, both written through the ViewModel base's
 * SetProperty; the constructor sets nothing.
 */
namespace QuaraTo
{
    public class RewardsViewModel : ViewModel 
    {
        private string _name;
        private int _points;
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
        public RewardsViewModel()
        {
        }
    }
}
