using System.Collections.Generic;

namespace QuaraTo
{
    /// <summary>
    /// The reward definitions of `recognition/rewards`.
    /// </summary>
    public class RewardsDataDto
    {
        public List<RewardsDataDetailsDto> data { get; set; }
    }

    /// <summary>
    /// One reward: its name, as a profile's rewards hold it, and the text to show.
    /// </summary>
    public class RewardsDataDetailsDto
    {
        public string name { get; set; }
        public string description { get; set; }
    }
}
