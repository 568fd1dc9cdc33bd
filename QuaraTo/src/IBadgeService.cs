/*
 * Fetches badges as raw JSON, either all at once or one by name.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace QuaraTo
{
    public interface IBadgeService
    {
        Task<JObject> GetAllBadgesAsync();
        Task<JObject> GetBadgeByNameAsync(string name);

    }
}
