/*
 * Wraps an AllergenModel together with a Source string; both setters store their value through the
 * inherited ViewModel SetProperty.
 */
namespace QuaraTo
{
    public class AllergenViewModel
                : ViewModel
    {
        private AllergenModel _model;
        /// <summary>
        /// Replacing the whole model goes through SetProperty here, while edits inside the model
        /// use the model's own setters.
        /// </summary>
        public AllergenModel AllergenModel
        {
            get { return _model; }
            set
            {
                SetProperty(ref _model, value);
            }
        }

        private string _source;
        public string Source
        {
            get { return _source; }
            set
            {
                SetProperty(ref _source, value);
            }
        }
    }
}
