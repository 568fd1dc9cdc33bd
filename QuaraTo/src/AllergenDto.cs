/*
 * Deserializes the allergen list: AllergenDto wraps the data array, and each AllergenDetailDto
 * carries the server's _id, name and order alongside display state for binding. Each display
 * property's setter routes through ViewModel.SetProperty with a reference to its backing field.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace QuaraTo
{
    public class AllergenDto
    {
        public List<AllergenDetailDto> data { get; set; }
    }

    /// <summary>
    /// Derives from ViewModel so that each allergen item can act as a binding context with its own
    /// property setters.
    /// </summary>
    public class AllergenDetailDto : ViewModel
    {
        // Matches NewAPI
        public string _id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Holds the position value as received; nothing in this class sorts by it.
        /// </summary>
        public int order { get; set; }

        /// <summary>
        /// These backing fields should be written only through their properties, so that every
        /// change passes through SetProperty.
        /// </summary>
        private bool _isSelected;
        private Color _allergenBackgroundColor;
        private string _allergenImage;
        private string _allergenName;
        private Color _allergenTextColor;
        private Color _allergenOutlineColor;
        private bool _allowClickable;

        /// <summary>
        /// AllergenName is a separate property from the JSON name, so it stays unset until other
        /// code assigns it.
        /// </summary>
        public string AllergenName { 
            get { return _allergenName; } 
            set 
            {
                SetProperty(ref _allergenName, value);
                }
            }
        public bool IsSelected 
        { 
            get {
                return _isSelected; 
            } 
            set { 
                SetProperty(ref _isSelected, value); 
            }
        }
        public Color AllergenBackgroundColor { 
            get 
            { 
                return _allergenBackgroundColor; 
            } 
            set 
            { 
                SetProperty(ref _allergenBackgroundColor, value);
            }
        }
        public string AllergenImage 
        { 
            get 
            { 
                return _allergenImage; 
            } 
            set 
            { 
                SetProperty(ref _allergenImage, value); 
            }
        }
        public Color AllergenTextColor 
        { 
            get 
            { 
                return _allergenTextColor;
            } 
            set 
            { 
                SetProperty(ref _allergenTextColor, value); 
            }
        }
        public Color AllergenOutlineColor 
        { 
            get 
            { 
                return _allergenOutlineColor; 
            } 
            set { 
                SetProperty(ref _allergenOutlineColor, value); 
            }
        }
        public bool AllowClickable 
        { 
            get 
            { 
                return _allowClickable; 
            } 
            set 
            { 
                SetProperty(ref _allowClickable, value); 
            }
        }
    }
}
