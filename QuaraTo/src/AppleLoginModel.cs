/*
 * Shapes Newtonsoft.Json data under the lowercase keys given in the attributes: username, secret,
 * provider and a nested token object with access, refresh and id tokens plus an email. Provider
 * starts as "apple", so it is filled even when a caller never sets it.
 */
using Newtonsoft.Json;

namespace QuaraTo
{
    public class AppleLoginModel
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("secret")]
        public string Secret { get; set; }

        [JsonProperty("token")]
        public AppleToken Token { get; set; }

        [JsonProperty("provider")]
        public string Provider { get; set; } = "apple";
    }

    public class AppleToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("id_token")]
        public string IDToken { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
       
}
