/*
 * Plain holder pairing a restaurant view model with a restaurant-links view model and a reference
 * page string.
 */
using System;
using Xamarin.Forms;

namespace QuaraTo
{
    public class HelpfulLinkRestaurantModel
    {
        public RestaurantViewModel Restaurant { get; set; }
        public RestaurantLinksViewModel HelpfulLink { get; set; }

        public String ReferencePage { get; set; }
        public HelpfulLinkRestaurantModel()
        {
        }
    }
}
