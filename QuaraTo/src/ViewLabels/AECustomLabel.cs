/*
 * Defines Label subclasses that preset the text color 003663, the same value as
 * TEXTCOLOR_LISTING_NORMAL, along with bold weight and a size for each role. It also defines a
 * label that carries border and corner settings.
 */
using Xamarin.Forms;

namespace QuaraTo.ViewLabels
{
    public class Address : Label
    {
        public Address() { 
            
            // Color.FromHex accepts the value without a leading #.
            this.TextColor = Color.FromHex("003663");
            this.FontSize = 10;
            
        }
        public Address(string text) {
            this.Text = text;
            this.TextColor = Color.FromHex("003663");
            this.FontSize = 10;
        }
    }

    public class AECustomLabel : Label
    {
        /// <summary>
        /// These are plain properties, not bindable ones, so setting them raises no change
        /// notification for a renderer.
        /// </summary>
        public Color BorderColor { get; set; }
        public double  BorderWidth { get; set; }
        public double CornerRadius { get; set; }

    }

    public class Distance : Label
    {
        public Distance()
        {
            this.FontAttributes = FontAttributes.Bold;
            this.TextColor = Color.FromHex("003663");
            this.FontSize = 10;
        }
        public Distance(string text)
        {
            // Appends the unit, so "3.2" becomes "3.2 miles".
            this.Text = text + " miles";
            this.FontAttributes = FontAttributes.Bold;
            this.TextColor = Color.FromHex("003663");
            this.FontSize = 10;
        }
    }

    public class RestaurantName : Label
    {
        public RestaurantName()
        {
            this.FontAttributes = FontAttributes.Bold;
            this.TextColor = Color.FromHex("003663");
            this.FontSize = 14;
        }
        public RestaurantName(string text)
        {
            // The string converts implicitly to a FormattedString with one span, so Text stays
            // unset.
            this.FormattedText = text;
            this.FontAttributes = FontAttributes.Bold;
            this.TextColor = Color.FromHex("003663");
            this.FontSize = 14;
        }
    }
}
