using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace QuaraTo
{
    public class WhereToGoNextForRatingFlow
    {
        public WhereToGoNext WhereToGoNext { get; set; }
    }

    public class WhereToGoNextForSocialFlow
    {
        public WhereToGoNext WhereToGoNext { get; set; }
        public OAuthResponse OAuthResponse { get; set; }
    }
}
