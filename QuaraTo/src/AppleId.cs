/*
 * Enumerates Apple sign-in button styles and credential states, giving every member an explicit
 * numeric value.
 */
using FFImageLoading.Work;

namespace QuaraTo
{
    public enum AppleSignInButtonStyle
    {
        Black = 0,
        White = 1,
        WhiteOutline = 2
    }

    public enum AppleSignInCredentialState
    {
        Authorized = 0,
        Revoked = 1,
        NotFound = 2,
        Unknown = 3
    }
}
