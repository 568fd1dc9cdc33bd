/*
 * Lists error and warning kinds for user messages; each enum starts at zero and ends with a None
 * member.
 */
namespace QuaraTo
{
    public enum AEMessageError
    {
        RegisterError =0,
        LoginError,
        LocationServicesDisabled,
        UnableToDetermineSearchLocation,
        ServerSearchError,
        AllergensRetrievalError,
        OtherError,
        None
    }

    public enum AEMessageWarning
    {
        CredentialsRequiredWarning = 0,
        OtherWarning,
        None
    }
}
