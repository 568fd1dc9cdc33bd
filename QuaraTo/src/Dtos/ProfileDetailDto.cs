/*
 * Describes the profile JSON: names, points, favorites, allergies, reviews, rewards, helpful
 * marks, follows, flagged reviews, avatar data, referral info and newsletter choices. Small nested
 * types hold email, reward, helpful-mark, newsletter and flag entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuaraTo.Dtos
{
    public class ProfileDetailDto
    {
        /// <summary>
        /// DefaultValue only annotates the member for serializers and designers and does not assign
        /// it, so an unset firstName is null, not empty.
        /// </summary>
        [DefaultValue("")]
        public string firstName { get; set; }
        [DefaultValue("")]
        public string lastName { get; set; }
        /// <summary>
        /// favoriteRestaurants and dietaryProfiles are public fields, not properties;
        /// Newtonsoft.Json still reads and writes public fields.
        /// </summary>
        public List<string> favoriteRestaurants;
        [DefaultValue(0)]
        public int points { get; set; }
        [DefaultValue(0)]
        public int helpfulCount { get; set; }
        public List<string> dietaryProfiles;
        public EmailDto email { get; set; }
        public AddressDto address { get; set; }
        public List<string> allergies { get; set; }
        public List<string> reviews { get; set; }
        public List<RewardsDto> rewards { get; set; }
        public List<MarkedHelpfulDto> markedHelpful { get; set; }
        public List<string> following { get; set; }
        public List<FlaggedReviewsDto> flaggedReviews { get; set; }
        public string avatar { get; set; }
        public string avatarOption { get; set; }
        public string avatarContentType { get; set; }
        public List<string> reminders { get; set; }

        [DefaultValue("")]
        public string referredBy { get; set; }
        [DefaultValue("")]
        public string referredByOther { get; set; }
        public List<NewslettersDto> newsletters { get; set; }
    }


    public class EmailDto
    {
        public string address;
        public string frequency;
        public bool optIn;
    }


    public class RewardsDto
    {
        public string name { get; set; }
        public int points { get; set; }
        public object context { get; set; }
    }

    public class MarkedHelpfulDto
    {
        public string restaurantId { get; set; }
        public string byUser { get; set; }
    }


    public class NewslettersDto
    {
        public string type { get; set; }
        public string name { get; set; }
        public bool optin { get; set; }
    }


    public class FlaggedReviewsDto
    {
        /// <summary>
        /// date is a DateTime, so the JSON value must parse as a date or deserialization fails.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public DateTime date { get; set; }
        public string restaurantId { get; set; }
        public string reviewer { get; set; }
    }

}
