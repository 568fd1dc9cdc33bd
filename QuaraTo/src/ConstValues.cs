/*
 * Gathers app-wide constants: build and version numbers, store links, icon names, hex colors for
 * listing and profile styling, server and static page URL templates, search and validation limits,
 * and long display texts. Entries containing {0} are composite format templates that a caller
 * fills with a host prefix, such as the values of TEST_URL or REDIRECT_API_URL. Every member is
 * const, so its value is copied into calling code at compile time. A changed value takes effect
 * only in code rebuilt against it.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuaraTo
{
    public static class ConstValues
    {

        /// <summary>
        /// Build and version are strings, so any comparison between them is textual: "10" sorts
        /// before "9".
        /// </summary>
        public const string BUILD_NUMBER = "266";
        public const string VERSION_NUMBER = "2.0.48";
        /// <summary>
        /// The store URLs below write the app IDs into their text instead of referring to these
        /// constants, so a changed ID has to be edited in both places.
        /// </summary>
        public const string IOS_APP_ID = "YOUR_IOS_APP_ID";
        public const string ANDROID_APP_ID = "YOUR_ANDROID_APP_ID";
        public const string IOS_APP_URL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_IOS_APP_ID&amp;onlyLatestVersion=true&amp;pageNumber=0&amp;sortOrdering=1&amp;type=Purple+Software";
        public const string ANDROID_APP_URL = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID";

        public const int RATE_APP_YES = 1825;
        public const int RATE_APP_NO = 90;

        /// <summary>
        /// Preferred-partner listings use the white icon names and normal listings the blue ones;
        /// only the selected names contain "filled".
        /// </summary>
        public const string ICON_PREFERREDPARTNER_FAVORITE_SELECTED = "favorite3icon256filledwhite";
        public const string ICON_PREFERREDPARTNER_FAVORITE_UNSELECTED = "favorite3icon256white";
        public const string ICON_FAVORITE_SELECTED = "favorite3icon256filledblue";
        public const string ICON_FAVORITE_UNSELECTED = "favorite3icon256blue";

        /// <summary>
        /// Each listing style comes as a NORMAL and PREFERRREDPARTNER pair, and the partner set
        /// inverts the normal one. It puts white text, border, link and outline on #003663, the
        /// color normal listings use for text.
        /// </summary>
        public const string BORDERCOLOR_LISTING_NORMAL = "#DCEDF8";
        public const string BORDERCOLOR_LISTING_PREFERRREDPARTNER = "#FFFFFF";      
        public const string BACKGROUNDCOLOR_LISTING_NORMAL = "#F6FBFE";
        public const string BACKGROUNDCOLOR_LISTING_PREFERRREDPARTNER = "#003663";
        public const string TEXTCOLOR_LISTING_NORMAL = "#003663";
        public const string TEXTCOLOR_LISTING_PREFERRREDPARTNER = "#FFFFFF";
        public const string LINKCOLOR_LISTING_NORMAL = "#B81920";
        public const string LINKCOLOR_LISTING_PREFERRREDPARTNER = "#FFFFFF";
        public const string OUTLINECOLOR_LISTING_NORMAL = "#003663";
        public const string OUTLINECOLOR_LISTING_PREFERRREDPARTNER = "#FFFFFF";

        /// <summary>
        /// Profile styling matches the partner palette: a white border on #003663.
        /// </summary>
        public const string BORDERCOLOR_PROFILE = "#FFFFFF";
        public const string BACKGROUNDCOLOR_PROFILE = "#003663";

        public const string BUTTON_SELECTED_COLOR = "#B81920";
        public const string BUTTON_DESELECTED_COLOR = "#053C6D";

        public const string TEST_URL = "redirect";
        public const string REDIRECT_URL = "redirect";
        public const string TEST_API_URL = "api";
        public const string REDIRECT_API_URL = "redirect-api";
        /// <summary>
        /// The geocode URL is joined by concatenation: GOOGLE_API_URL_1 + "Austin" +
        /// GOOGLE_API_URL_2 gives ...geocode/json?address=Austin,us&amp;key=..., with ",us"
        /// appended to the address text.
        /// </summary>
        public const string GOOGLE_API_URL_1 = "https://maps.googleapis.com/maps/api/geocode/json?address=";
        public const string GOOGLE_API_URL_2 = ",us&key=YOUR_GOOGLE_API_KEY";
        /// <summary>
        /// This piece starts at key= with no ? or &amp;, so the text it is appended to has to
        /// supply the separator.
        /// </summary>
        public const string GOOGLE_API_URL_3 = "key=YOUR_GOOGLE_API_KEY";

        public const string SERVER_BASE_URL = "https://{0}.quarato.example";
        public const string SERVER_BASE_PATH = "/api/v1/";
        public const string SERVER_BASE_URL_RESTAURANTDETAIL = "https://{0}.quarato.example/listing";
        public const string SERVER_BASE_URL_RESTAURANT_FEEDBACK = "https://{0}.quarato.example/contact-us/correct-restaurant-info/";
        public const string STATIC_LINK_ADD_A_RESTAURANT = "https://{0}.quarato.example/contact-us/add-a-restaurant/";
        public const string STATIC_LINK_DINING_TIPS = "https://{0}.quarato.example/dining-tips/";
        public const string STATIC_LINK_BLOG = "https://{0}.quarato.example/blog/";
        public const string STATIC_LINK_DISNEY_WORLD = "https://{0}.quarato.example/disney-world/";
        public const string STATIC_LINK_NYC = "https://{0}.quarato.example/nyc/";
        public const string STATIC_LINK_DC = "https://{0}.quarato.example/washington_dc/";
        public const string STATIC_LINKS_TOP_10_CHAINS = "https://{0}.quarato.example/top10chains/";
        public const string STATIC_LINKS_CONTACT_US = "https://{0}.quarato.example/contact-us/";
        public const string STATIC_LINK_LEGAL = "https://{0}.quarato.example/terms-of-service/";
        public const string STATIC_LINK_ADDALLERGENS = "https://{0}.quarato.example/contact-us/add-other-allergies/";
        /// <summary>
        /// The ad links request a 320x50 size and end at ord=, so the ord value is appended after
        /// them.
        /// </summary>
        public const string AD_LINK_IOS = "https://ad.doubleclick.net/ddm/adj/YOUR_AD_PLACEMENT_IOS;sz=320x50;ord=";
        public const string AD_LINK_ANDROID = "https://ad.doubleclick.net/ddm/adj/YOUR_AD_PLACEMENT_ANDROID;sz=320x50;ord=";
        public const string HTML_AD_LINK_IOS = "https://{0}.quarato.example/wp-content/ads/ios_ad.html";
        public const string HTML_AD_LINK_ANDROID = "https://{0}.quarato.example/wp-content/ads/android_ad.html";
        public const string HTML_AD_IMAGE_FALLBACK = "https://{0}.quarato.example/wp-content/ads/images/ad_placeholder.jpg";



        /// <summary>
        /// The radius is display text that includes its unit, not a number, so arithmetic needs the
        /// number pulled out first.
        /// </summary>
        public const string DEFAULT_SEARCH_RADIUS = "20 miles";
        /// <summary>
        /// Page size for listing requests; with it, skip values 0, 25 and 50 step through
        /// successive pages.
        /// </summary>
        public const int RESTAURANTLISTING_TAKE_AMOUNT = 25;
        /// <summary>
        /// Required lengths for password and ZIP code input.
        /// </summary>
        public const int PASSWORD_REQUIRED_LENGTH = 6;
        public const int ZIPCODE_REQUIRED_LENGTH = 5;

        public const string REGISTERUSERPAGE_REGULAR_DISPLAYTEXT = "Registration is free and easy, allows you to rate restaurants, save favorites, earn recognition points, and more!";
        public const string REGISTERUSERPAGE_SOCIAL_DISPLAYTEXT = "Even if you logged in with social media credentials, we require a distinct QuaraTo Username. \u00A0You will still be able to log in with your social media credentials.";

        /// <summary>
        /// The expiry window is a double in hours, so it can go straight to TimeSpan.FromHours or
        /// DateTime.AddHours.
        /// </summary>
        public const double HOURS_UNTIL_SEARCH_ALLERGEN_SESSION_EXPIRES = 24;

        //custom badge texts
        public const string BADGE_TOP10_TEXT = "The QuaraTo Top 10 Most Allergy-Friendly Restaurant Chains List is comprised of the 5 large and 5 small chains that hold the highest allergy-friendliness ratings on QuaraTo, per feedback from the food allergy community. QuaraTo restaurant ratings are based solely on how well restaurants have accommodated food-allergic diners, and not on other factors, such as ambiance, service or food quality. While no restaurant chain receives universally great reviews from every diner, QuaraTo incorporates all positive and negative ratings to determine which restaurants are deemed most food allergy-friendly by the community as a whole.";
        public const string BADGE_CSA_TEXT = "Since 2004, products bearing the CSA (Celiac Support Association) Recognition Seal represent a critical review of the company's manufacturing practices and procedures to reduce risk for celiac and gluten sensitive customers. In addition to testing products with the strictest testing methods in the industry, the CSA Recognition Seal indicates the company's commitment to communicating product information to the consumer. CSA Recognition Seal products are tested using the most sensitive ELISA and other relevant validated tests available in the United States. ELISA testing must show a\u00A0product is at less than 5 ppm (parts per million) -- additional verification testing may be required depending upon the type of food.";
        public const string BADGE_SERVSAFE_TEXT = "The National Restaurant Association (creators of ServSafe) have partnered with Food Allergy Research & Education (FARE) to make restaurant dining safer for the 15 million Americans coping with food allergies. Together, we are providing restaurant personnel with evidence-based education, training and resources.";

        public const string GA_TRACKING_ID = "YOUR_GA_TRACKING_ID";
    }
}
