/*
 * Disposable service returning allergens as raw JSON, optionally narrowed by a filter string.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace QuaraTo
{
    public interface IAllergenService : IDisposable
    {
        Task<JObject> GetAllergensAsync(string filter = "");
    }
}
