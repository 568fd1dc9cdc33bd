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

    /// <summary>
    /// What a social sign-in returned: the provider, its tokens and the user's details.
    /// </summary>
    public class OAuthResponse
    {
        /// <summary>
        /// Gets or sets the provider, e.g. "facebook", "twitter" or "apple".
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Gets or sets the provider's access token.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the provider's token secret.
        /// </summary>
        public string Secret { get; set; }

        /// <summary>
        /// Gets or sets the user's e-mail address.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the user's first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the user's last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the user's id at the provider.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the address of the user's picture.
        /// </summary>
        public string Avatar { get; set; }
    }

    /// <summary>
    /// A social provider's OAuth settings.
    /// </summary>
    public class OAuthSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OAuthSettings"/> class.
        /// </summary>
        public OAuthSettings(string provider, string clientId, string authorizeUrl, string accessTokenUrl, string redirectUrl)
        {
            this.Provider = provider;
            this.ClientId = clientId;
            this.AuthorizeUrl = authorizeUrl;
            this.AccessTokenUrl = accessTokenUrl;
            this.RedirectUrl = redirectUrl;
        }

        /// <summary>
        /// Gets the provider, e.g. "facebook".
        /// </summary>
        public string Provider { get; }

        /// <summary>
        /// Gets the app's client id at the provider.
        /// </summary>
        public string ClientId { get; }

        /// <summary>
        /// Gets the provider's authorize address.
        /// </summary>
        public string AuthorizeUrl { get; }

        /// <summary>
        /// Gets the provider's access-token address.
        /// </summary>
        public string AccessTokenUrl { get; }

        /// <summary>
        /// Gets the address the provider returns to.
        /// </summary>
        public string RedirectUrl { get; }
    }
}
