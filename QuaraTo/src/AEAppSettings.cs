using System;

namespace QuaraTo
{
    /// <summary>
    /// The app's settings for this run, filled from Settings at start (QuaraToApp.SetupPreferences)
    /// and changed as the user signs in, skips or moves.
    /// </summary>
    public class AEAppSettings
    {
        /// <summary>
        /// Gets or sets the server's base address.
        /// </summary>
        public string BaseUrl { get; set; }

        /// <summary>
        /// Gets or sets the signed-in user's token; empty when signed out.
        /// </summary>
        public string BearerAccessToken { get; set; }

        /// <summary>
        /// Gets or sets the chosen search radius, e.g. "20 miles".
        /// </summary>
        public string RadiusSelected { get; set; }

        /// <summary>
        /// Gets or sets whether the user has just signed in, so the profile's allergens are loaded again.
        /// </summary>
        public bool DidJustLogIn { get; set; }

        /// <summary>
        /// Gets or sets whether the user skipped registration.
        /// </summary>
        public bool SkipRegistration { get; set; }

        /// <summary>
        /// Gets or sets when the user skipped registration.
        /// </summary>
        public DateTime SkipRegistrationTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets whether the device can give its position.
        /// </summary>
        public bool IsLocationAvailable { get; set; }

        /// <summary>
        /// Gets or sets the least time, in seconds, between position updates.
        /// </summary>
        public int MinTimeChange { get; set; }

        /// <summary>
        /// Gets or sets the least distance, in metres, between position updates.
        /// </summary>
        public double MinDistanceChange { get; set; }
    }
}
