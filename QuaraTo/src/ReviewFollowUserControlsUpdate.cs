using System.Collections.Generic;
using Xamarin.Forms;

namespace QuaraTo
{
    /// <summary>
    /// The parameter of a review's follow command: the reviewer, and the follow labels of every
    /// reviewer on the page (ReviewListingBehavior), so that all of this reviewer's labels change.
    /// </summary>
    public class ReviewFollowUserControlsUpdate
    {
        /// <summary>
        /// Gets or sets the reviewer's user name.
        /// </summary>
        public string ReviewUserName { get; set; }

        /// <summary>
        /// Gets or sets the follow labels on the page, by reviewer.
        /// </summary>
        public Dictionary<string, List<Label>> LabelList { get; set; }
    }
}
