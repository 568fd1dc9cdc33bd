/*
 * Defines the JSON shapes for restaurant lookups: a paged result list with sort info and messages,
 * and a single-restaurant wrapper. It also covers reviews and review submissions, opening hours,
 * partner listing data, allergy-friendliness averages, links, cuisines and promotions. Most types
 * are plain data; ReviewDto also builds a display string from its allergy list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuaraTo.Dtos
{
    public class RestaurantSingleDto
    {
        public RestaurantInfoDetails data;
        public List<MessagesDetailsDto> messages;
    }

    public class RestaurantDto
    {
        public List<RestaurantInfo> data;
        public Paging paging;
        public Sorting sort;
        public List<MessagesDetailsDto> messages;
    }

   

    /// <summary>
    /// Offset paging values: with skip 25 and take 25, a page covers items 26 to 50.
    /// </summary>
    public class Paging
    {
        public int count { get; set; }
        public int skip { get; set; }
        public int take { get; set; }

    }


    public class Sorting
    {
        public int count;
    }

   
    public class ReviewDto
    {
        [Newtonsoft.Json.JsonProperty]
        public DateTime date { get; set; }
        public string comment { get; set; }
        public string reviewerId { get; set; }
        public string reviewerUsername { get; set; }
        public string reviewerLocation { get; set; }
        public double overallRating { get; set; }
        public double accommodationRating { get; set; }
        public double comfortabilityRating { get; set; }
        public double knowledgabilityRating { get; set; }
        public List<MarkedHelpfulByDto> markedHelpfulBy { get; set; }
        public List<string> allergyFriendlyFor { get; set; }

        /// <summary>
        /// Builds "peanut, milk" from ["peanut", "milk"]: each item gets ", " appended, Trim
        /// removes the final space and TrimEnd drops the final comma. An empty list gives an empty
        /// string, and a null list makes the foreach throw. The string is rebuilt on every read.
        /// </summary>
        public string AllergyFriendlyForList
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (string allergy in allergyFriendlyFor)
                {
                    sb.Append(allergy + ", ");
                }
                return sb.ToString().Trim().TrimEnd(',');
            }
        }
        public int flaggedCount { get; set; }
    }


    /// <summary>
    /// Outgoing rating payload: unlike ReviewDto it has no overallRating, reviewer or date fields,
    /// and it adds referenceCode.
    /// </summary>
    public class ReviewToSendDto
    {
        public string comment { get; set; }
        public double accommodationRating { get; set; }
        public double comfortabilityRating { get; set; }
        public double knowledgabilityRating { get; set; }
        public List<string> allergyFriendlyFor { get; set; }
        public string referenceCode { get; set; }
    }


    /// <summary>
    /// One entry per weekday; start and end stay as server strings rather than parsed times.
    /// </summary>
    public class WeekHoursDto
    {
        public DayHoursDto sun { get; set; }
        public DayHoursDto mon { get; set; }
        public DayHoursDto tue { get; set; }
        public DayHoursDto wed { get; set; }
        public DayHoursDto thu { get; set; }
        public DayHoursDto fri { get; set; }
        public DayHoursDto sat { get; set; }
    }

    public class DayHoursDto
    {
        public bool isOpen { get; set; }
        public string start { get; set; }
        public string end { get; set; }
    }

    public class OpenTableDto
    {
        public string _id { get; set; }
        public OpenTableAddressDto address { get; set; }
        public string metroName { get; set; }
        public string neighborhoodName { get; set; }
        public string phone { get; set; }
        public string reserveUrl { get; set; }
        public string restaurantName { get; set; }
        public string url { get; set; }
        public OpenTableDataDto data { get; set; }
    }

    public class SinglePlatformDto
    {
        public string locationId { get; set; }
    }



   

    public class SirvedDto
    {
        public string sirved_id { get; set; }
        public int score { get; set; }
    }

    public class AllergyFriendlyForDto
    {
        public double average { get; set; }
        public int count { get; set; }
        public string name { get; set; }
    }

   

    public class RestaurantLinksDto
    {
        public string url { get; set; }
        public string title { get; set; }
        public int sortOrder { get; set; }
        public bool advanced { get; set; }

    }

    /// <summary>
    /// Has the same members as RestaurantLinksDto but is a separate type, so a list of one cannot
    /// be assigned to the other.
    /// </summary>
    public class RestaurantAdvancedLinksDto
    {
        public string url { get; set; }
        public string title { get; set; }
        public int sortOrder { get; set; }
        public bool advanced { get; set; }

    }


    public class SocialLinksDto
    {
        public string type { get; set; }
        public string url { get; set; }
        /// <summary>
        /// sortOrder is a string here, unlike the int in the link types, so ordering by it is
        /// textual: "10" sorts before "2".
        /// </summary>
        public string sortOrder { get; set; }
    }



    public class CuisinesDto
    {
        public string code { get; set; }
        public string name { get; set; }
    }

    public class PromoDto
    {
        public string title { get; set; }
        public string note { get; set; }
    }

    public class MarkedHelpfulByDto
    {
        public string username { get; set; }
        /// <summary>
        /// date is kept as a raw string, not a DateTime as in ReviewDto.
        /// </summary>
        public string date { get; set; }
    }
}
