/*
 * Covers Apple sign-in: an availability flag, a credential-state lookup for a user id, and the
 * sign-in call.
 */
using QuaraTo;
using System.Threading.Tasks;

namespace QuaraTo
{
    public interface IAppleSignInService
    {
        bool IsAvailable { get; }

        Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId);

        Task<AppleAccount> SignInAsync();
    }
}
