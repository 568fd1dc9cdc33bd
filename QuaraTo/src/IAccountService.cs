/*
 * Defines account operations against the server; each returns the raw JSON response and accepts a
 * cancellation token, and implementations are disposable.
 */
using QuaraTo.Dtos;
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;


namespace QuaraTo
{
    public interface IAccountService : IDisposable
    {
        
        Task<JObject> LoginAsync(string username, string password, CancellationToken cancellationToken);
        Task LogoffAsync(CancellationToken cancellationToken);

        Task<JObject> PutRegisterAsync(string username, string password, string firstName, string lastName, string emailAddress, CancellationToken cancellationToken);
        Task<JObject> PutRegisterWithAsync(string provider, string token, string secret, string username, string firstName, string lastName, string emailAddress, CancellationToken cancellationToken);
        Task<JObject> PutRegisterAsyncNO(ProfileDetailDto newProfile, CancellationToken cancellationToken);

        Task<JObject> RecoverAsync(string emailAddress, CancellationToken cancellationToken);
        /// <summary>
        /// Social login and registration pass the provider name with its token and secret, while
        /// Apple login has a separate overload that takes an AppleLoginModel.
        /// </summary>
        Task<JObject> LoginWithAsync(string provider, string token, string secret, CancellationToken cancellationToken);
        Task<JObject> LoginWithAsync(AppleLoginModel login, CancellationToken cancellationToken);

        /// <summary>
        /// This is the only member here that takes a bearer token, passed in on each call rather
        /// than held by the service.
        /// </summary>
        Task<JObject> ChangePasswordAsync(string bearer_access_token, string oldpassword, string newpassword, CancellationToken cancellationToken);
    }
}
