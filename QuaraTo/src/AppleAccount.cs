namespace QuaraTo
{
    /// <summary>
    /// The account that Sign in with Apple returned (IAppleSignInService.SignInAsync).
    /// </summary>
    public class AppleAccount
    {
        /// <summary>
        /// Gets or sets the user's e-mail address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the identity token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the user's Apple id.
        /// </summary>
        public string UserId { get; set; }
    }
}

namespace QuaraTo.Models
{
    /// <summary>
    /// The result of Sign in with Apple's browser flow, sent with MessagingCenter as "AppleLoginMessage".
    /// </summary>
    public class AppleLoginMessage
    {
        /// <summary>
        /// Gets or sets the user's Apple id.
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// Gets or sets the user's e-mail address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the identity token.
        /// </summary>
        public string IDToken { get; set; }

        /// <summary>
        /// Gets or sets the refresh token.
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        public string AccessToken { get; set; }
    }
}
