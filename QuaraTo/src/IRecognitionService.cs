/*
 * Fetches rewards as raw JSON and reports a URL the user shared, sending a bearer token with that
 * report.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace QuaraTo
{
    public interface IRecognitionService
    {
        Task<JObject> GetRewardsAsync(CancellationToken cancellationToken);
        Task<JObject> PostShareAsync(string bearer_access_token, string urlThatWasSharedByUser, CancellationToken cancellationToken);
    }
}
