// Stand-in for the QuaraTo app's server: the in-memory state (accounts, tokens, profiles, restaurants
// and their reviews) seeded from seed.json, and the rules that change it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace QuaraToServer
{
    /// <summary>
    /// One user of the server: sign-in data, linked social identities and the profile the app reads.
    /// </summary>
    public class Account
    {
        /// <summary>Server id, handed out as reviewerId.</summary>
        public string Id { get; set; }
        /// <summary>Unique user name (compared without case).</summary>
        public string Username { get; set; }
        /// <summary>Password; null for an account made by registerWith.</summary>
        public string Password { get; set; }
        /// <summary>E-mail address used by recover.</summary>
        public string Email { get; set; }
        /// <summary>Linked social identities as (provider, token).</summary>
        public List<(string Provider, string Token)> Links { get; } = new List<(string Provider, string Token)>();
        /// <summary>The profile object returned as data.profile.</summary>
        public JsonObject Profile { get; set; }
    }

    /// <summary>
    /// The server's whole state. Callers lock on the instance around every use.
    /// </summary>
    public class Store
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions();

        /// <summary>The parsed seed file (allergens, badges, rewards, places, ad, restaurants).</summary>
        public JsonObject Seed { get; }
        /// <summary>Accounts by user name.</summary>
        public Dictionary<string, Account> Accounts { get; } = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Bearer tokens handed out, mapped to user names.</summary>
        public Dictionary<string, string> Tokens { get; } = new Dictionary<string, string>();
        /// <summary>The restaurant records, as the app reads them.</summary>
        public List<JsonObject> Restaurants { get; }

        /// <summary>
        /// Loads seed.json (embedded beside this file) into fresh state.
        /// </summary>
        public Store()
        {
            using (var stream = typeof(Store).Assembly.GetManifestResourceStream("QuaraToServer.seed.json"))
            {
                this.Seed = JsonNode.Parse(stream).AsObject();
            }
            foreach (var u in this.Seed["users"].AsArray())
            {
                var a = this.AddAccount((string)u["username"], (string)u["password"], (string)u["emailAddress"], (string)u["firstName"], (string)u["lastName"]);
                a.Profile["address"] = u["address"]?.DeepClone();
                a.Profile["allergies"] = u["allergies"]?.DeepClone() ?? new JsonArray();
                foreach (var l in u["links"]?.AsArray() ?? new JsonArray())
                {
                    a.Links.Add(((string)l["provider"], (string)l["token"]));
                }
            }
            this.Restaurants = this.Seed["restaurants"].AsArray().Select(r => r.AsObject()).ToList();
            foreach (var r in this.Restaurants)
            {
                foreach (var review in r["reviews"].AsArray())
                {
                    var a = this.Accounts[(string)review["reviewerUsername"]];
                    review["reviewerId"] = a.Id;
                    review["reviewerLocation"] = Location(a);
                    ((JsonArray)a.Profile["reviews"]).Add((string)r["_id"]);
                }
                Recompute(r);
            }
        }

        /// <summary>Serializes any object (anonymous objects and JSON nodes) as a JSON reply.</summary>
        public static IResult Out(object body, int status = 200)
        {
            return Results.Content(JsonSerializer.Serialize(body, Options), "application/json", System.Text.Encoding.UTF8, status);
        }

        /// <summary>An error message entry: {code, severity:"Error", message:{code, error, error_description}}.</summary>
        public static object Msg(int code, string error, string description)
        {
            return new { code, severity = "Error", message = new { code, error, error_description = description } };
        }

        /// <summary>A failure reply whose messages is a list, as all but the profile paths use.</summary>
        public static IResult Fail(int status, string error, string description)
        {
            return Out(new { messages = new[] { Msg(status, error, description) } }, status);
        }

        /// <summary>Creates an account with an empty profile.</summary>
        public Account AddAccount(string username, string password, string email, string firstName, string lastName)
        {
            var a = new Account { Id = "u" + (this.Accounts.Count + 1).ToString("D4"), Username = username, Password = password, Email = email };
            a.Profile = new JsonObject
            {
                ["firstName"] = firstName ?? "", ["lastName"] = lastName ?? "", ["favoriteRestaurants"] = new JsonArray(), ["points"] = 0,
                ["helpfulCount"] = 0, ["dietaryProfiles"] = new JsonArray(),
                ["email"] = new JsonObject { ["address"] = email, ["frequency"] = "weekly", ["optIn"] = false },
                ["address"] = null, ["allergies"] = new JsonArray(), ["reviews"] = new JsonArray(), ["rewards"] = new JsonArray(),
                ["markedHelpful"] = new JsonArray(), ["following"] = new JsonArray(), ["flaggedReviews"] = new JsonArray(),
                ["avatar"] = "", ["avatarOption"] = "", ["avatarContentType"] = "", ["reminders"] = new JsonArray(),
                ["referredBy"] = "", ["referredByOther"] = "", ["newsletters"] = new JsonArray()
            };
            this.Accounts[username] = a;
            return a;
        }

        /// <summary>Hands out a new bearer token for the account, in the login reply's shape.</summary>
        public object Login(Account a)
        {
            var token = Guid.NewGuid().ToString("N");
            this.Tokens[token] = a.Username;
            return new { data = new { access_token = token, expires_in = 1209599, refresh_token = Guid.NewGuid().ToString("N"), token_type = "bearer" } };
        }

        /// <summary>The account whose bearer token the request carries, or null.</summary>
        public Account Caller(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && this.Tokens.TryGetValue(header.Substring(7).Trim(), out var name))
            {
                return this.Accounts[name];
            }
            return null;
        }

        /// <summary>The account with this user name or id, or null.</summary>
        public Account Find(string usernameOrId)
        {
            if (string.IsNullOrEmpty(usernameOrId))
            {
                return null;
            }
            return this.Accounts.TryGetValue(usernameOrId, out var a) ? a : this.Accounts.Values.FirstOrDefault(x => x.Id == usernameOrId);
        }

        /// <summary>The restaurant with this id, or null.</summary>
        public JsonObject Restaurant(string id)
        {
            return this.Restaurants.FirstOrDefault(r => (string)r["_id"] == id);
        }

        /// <summary>"City, ST" from the profile's address, or "".</summary>
        public static string Location(Account a)
        {
            var address = a.Profile["address"] as JsonObject;
            return address == null ? "" : $"{address["city"]}, {address["state"]}";
        }

        /// <summary>Adds a reward entry and its points to the profile.</summary>
        public static void Award(Account a, string reward, int points, object context)
        {
            ((JsonArray)a.Profile["rewards"]).Add(new JsonObject { ["name"] = reward, ["points"] = points, ["context"] = JsonSerializer.SerializeToNode(context) });
            a.Profile["points"] = (int)a.Profile["points"] + points;
        }

        /// <summary>
        /// Looks a place up in the places table: a ZIP (extension ignored) or "City, ST", with an optional
        /// trailing ",us". Returns null when unknown.
        /// </summary>
        public JsonObject Geocode(string place)
        {
            if (string.IsNullOrWhiteSpace(place))
            {
                return null;
            }
            var key = Regex.Replace(place.Trim(), @"\s*,\s*us$", "", RegexOptions.IgnoreCase);
            key = Regex.Replace(key, @"\s*,\s*", ", ");
            var zip = Regex.Match(key, @"^(\d{5})(?:[-\s]\d{4})?$");
            if (zip.Success)
            {
                key = zip.Groups[1].Value;
            }
            return this.Seed["places"].AsArray().Select(p => p.AsObject()).FirstOrDefault(p => string.Equals((string)p["name"], key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Great-circle distance in miles (haversine).</summary>
        public static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double rad(double d) => d * Math.PI / 180;
            var h = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lon2 - lon1) / 2), 2);
            return 3958.8 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        /// <summary>
        /// Recomputes each review's overall rating, and the restaurant's averages, review count and
        /// allergy-friendly-for list (per allergen: the reviews naming it and their mean overall rating).
        /// </summary>
        public static void Recompute(JsonObject r)
        {
            var reviews = r["reviews"].AsArray().Select(x => x.AsObject()).ToList();
            foreach (var review in reviews)
            {
                review["overallRating"] = Math.Round(((double)review["accommodationRating"] + (double)review["comfortabilityRating"] + (double)review["knowledgabilityRating"]) / 3, 2);
            }
            double avg(string field) => reviews.Count == 0 ? 0 : Math.Round(reviews.Average(x => (double)x[field]), 2);
            foreach (var field in new[] { "overallRating", "accommodationRating", "comfortabilityRating", "knowledgabilityRating" })
            {
                r[field] = avg(field);
            }
            r["reviewCount"] = reviews.Count;
            var friendly = reviews
                .SelectMany(x => (x["allergyFriendlyFor"]?.AsArray() ?? new JsonArray()).Select(n => (Name: (string)n, Rating: (double)x["overallRating"])))
                .GroupBy(x => x.Name)
                .OrderByDescending(g => g.Count()).ThenBy(g => g.Key)
                .Select(g => (JsonNode)new JsonObject { ["name"] = g.Key, ["average"] = Math.Round(g.Average(x => x.Rating), 2), ["count"] = g.Count() });
            r["allergyFriendlyFor"] = new JsonArray(friendly.ToArray());
        }

        /// <summary>Parses a review date as UTC (dates without a zone count as UTC).</summary>
        public static DateTime? Date(string text)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : (DateTime?)null;
        }

        /// <summary>The review on this restaurant by this reviewer at this date (exact, in UTC), or null.</summary>
        public static JsonObject Review(JsonObject restaurant, string reviewer, string date)
        {
            var when = Date(date);
            return restaurant?["reviews"].AsArray().Select(x => x.AsObject())
                .FirstOrDefault(x => string.Equals((string)x["reviewerUsername"], reviewer, StringComparison.OrdinalIgnoreCase) && when != null && Date((string)x["date"]) == when);
        }
    }
}
