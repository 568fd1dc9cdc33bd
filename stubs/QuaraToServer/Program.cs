// Stand-in for the QuaraTo app's server: answers every /api/v1/ path that the app's services call
// (see shared api.md), and Google's geocode path, from the in-memory Store seeded from seed.json.
// Start: dotnet run --project stubs/QuaraToServer -- --urls http://127.0.0.1:5055
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace QuaraToServer
{
    /// <summary>
    /// Builds and starts the stand-in server.
    /// </summary>
    public static class Program
    {
        static readonly string[] ServerOwned = { "points", "helpfulCount", "rewards", "reviews", "markedHelpful", "flaggedReviews" };

        /// <summary>Runs the server until stopped; takes the usual host arguments such as --urls.</summary>
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Starts a server with fresh seeded state on a free loopback port. Returns the running app
        /// (dispose it to stop) and its base address, e.g. "http://127.0.0.1:41234".
        /// </summary>
        public static async Task<(WebApplication App, string BaseUrl)> StartAsync()
        {
            var app = Build(new[] { "--urls", "http://127.0.0.1:0" });
            await app.StartAsync();
            return (app, app.Urls.First().TrimEnd('/'));
        }

        /// <summary>Builds the server (not started) with fresh state from seed.json; its Store is a service (app.Services).</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var s = new Store();
            builder.Services.AddSingleton(s);
            var app = builder.Build();
            var api = app.MapGroup("/api/v1");

            // ---- account ----
            api.MapPost("/account/login", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (s)
                {
                    var a = s.Find(S(b, "username"));
                    if (a == null || a.Password == null || a.Password != S(b, "password"))
                    {
                        return Store.Fail(400, "invalid_grant", "The user name or password is incorrect.");
                    }
                    return Store.Out(s.Login(a));
                }
            });
            api.MapGet("/account/loginWith", (HttpRequest r) =>
            {
                lock (s)
                {
                    var a = s.Accounts.Values.FirstOrDefault(x => x.Links.Any(l => string.Equals(l.Provider, Q(r, "provider"), StringComparison.OrdinalIgnoreCase) && l.Token == Q(r, "token")));
                    if (a == null || Q(r, "token") == "")
                    {
                        // "No account for this social login yet": an Error with no message text.
                        return Store.Out(new { messages = new[] { new { code = 404, severity = "Error", message = (object)null } } }, 404);
                    }
                    return Store.Out(s.Login(a));
                }
            });
            api.MapPut("/account/register", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (s)
                {
                    var missing = new[] { "username", "password", "firstName", "lastName", "emailAddress" }.FirstOrDefault(f => string.IsNullOrWhiteSpace(S(b, f)));
                    return Register(s, b, missing, () => s.AddAccount(S(b, "username"), S(b, "password"), S(b, "emailAddress"), S(b, "firstName"), S(b, "lastName")));
                }
            });
            api.MapPut("/account/registerWith", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (s)
                {
                    var missing = new[] { "provider", "token", "username", "emailAddress" }.FirstOrDefault(f => string.IsNullOrWhiteSpace(S(b, f)));
                    if (missing == null && s.Accounts.Values.Any(x => x.Links.Any(l => string.Equals(l.Provider, S(b, "provider"), StringComparison.OrdinalIgnoreCase) && l.Token == S(b, "token"))))
                    {
                        return Store.Out(new { messages = new[] { Store.Msg(409, "already_linked", "This sign-in is already linked to an account.") } });
                    }
                    return Register(s, b, missing, () =>
                    {
                        var a = s.AddAccount(S(b, "username"), null, S(b, "emailAddress"), S(b, "firstName"), S(b, "lastName"));
                        a.Links.Add((S(b, "provider"), S(b, "token")));
                        return a;
                    });
                }
            });
            api.MapPost("/account/changepassword", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (s)
                {
                    var a = s.Caller(r);
                    if (a == null)
                    {
                        return Store.Fail(401, "unauthorized", "Please sign in.");
                    }
                    if (a.Password != S(b, "oldpassword") || string.IsNullOrEmpty(S(b, "newpassword")))
                    {
                        return Store.Fail(400, "invalid_password", "The old password is incorrect or the new one is empty.");
                    }
                    a.Password = S(b, "newpassword");
                    return Store.Out(new { data = new { username = a.Username } });
                }
            });
            api.MapPost("/account/recover", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (s)
                {
                    var a = s.Accounts.Values.FirstOrDefault(x => string.Equals(x.Email, S(b, "emailAddress"), StringComparison.OrdinalIgnoreCase));
                    return a == null
                        ? Store.Fail(404, "unknown_email", "No account has this e-mail address.")
                        : Store.Out(new { data = new { emailAddress = a.Email } });
                }
            });

            // ---- allergens, badges, rewards ----
            api.MapGet("/allergy/list", () => { lock (s) { return Store.Out(new { data = s.Seed["allergens"] }); } });
            api.MapGet("/badges/list", () => { lock (s) { return Store.Out(new { data = s.Seed["badges"] }); } });
            api.MapGet("/recognition/rewards", () => { lock (s) { return Store.Out(new { data = s.Seed["rewards"] }); } });
            api.MapPost("/recognition/share", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (s)
                {
                    var a = s.Caller(r);
                    if (a == null)
                    {
                        return Store.Fail(401, "unauthorized", "Please sign in.");
                    }
                    if (string.IsNullOrWhiteSpace(S(b, "Item")))
                    {
                        return Store.Fail(400, "missing_item", "Nothing was shared.");
                    }
                    Store.Award(a, "share", 5, new { url = S(b, "Item") });
                    return Store.Out(new { data = new { points = (int)a.Profile["points"] } });
                }
            });

            // ---- profile ----
            api.MapGet("/profile", (HttpRequest r) =>
            {
                lock (s)
                {
                    var a = Q(r, "id") != "" ? s.Find(Q(r, "id")) : s.Caller(r);
                    return a == null
                        ? Store.Out(new { messages = new { messages = new[] { Store.Msg(Q(r, "id") != "" ? 404 : 401, "not_found", "No such profile, or not signed in.") } } }, Q(r, "id") != "" ? 404 : 401)
                        : Profile(s, a);
                }
            });
            api.MapPost("/profile", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (s)
                {
                    var a = s.Caller(r);
                    if (a == null)
                    {
                        return Store.Out(new { messages = new { messages = new[] { Store.Msg(401, "unauthorized", "Please sign in.") } } }, 401);
                    }
                    // Only the fields sent are changed; nested objects (email, address) are replaced whole.
                    foreach (var p in b.Where(p => p.Value != null && a.Profile.ContainsKey(p.Key) && !ServerOwned.Contains(p.Key)).ToList())
                    {
                        a.Profile[p.Key] = p.Value.DeepClone();
                    }
                    return Profile(s, a);
                }
            });
            MapListToggle(api, s, "addfavoriterestaurant", "favoriteRestaurants", "id", true, v => s.Restaurant(v) != null);
            MapListToggle(api, s, "removefavoriterestaurant", "favoriteRestaurants", "id", false, v => true);
            MapListToggle(api, s, "follow", "following", "username", true, v => s.Find(v) != null);
            MapListToggle(api, s, "unfollow", "following", "username", false, v => true);
            api.MapGet("/profile/avatar", (HttpRequest r) =>
            {
                lock (s)
                {
                    var a = Q(r, "username") != "" ? s.Find(Q(r, "username")) : s.Caller(r);
                    var avatar = (string)a?.Profile["avatar"] ?? "";
                    if (avatar.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    {
                        return Results.Redirect(avatar);
                    }
                    try
                    {
                        var type = (string)a?.Profile["avatarContentType"];
                        return avatar == "" ? Store.Fail(404, "no_avatar", "No picture.") : Results.Bytes(Convert.FromBase64String(avatar), string.IsNullOrEmpty(type) ? "image/jpeg" : type);
                    }
                    catch (FormatException)
                    {
                        return Store.Fail(404, "no_avatar", "No picture.");
                    }
                }
            });

            // ---- restaurants and reviews ----
            api.MapGet("/restaurant/query", (HttpRequest r) =>
            {
                lock (s)
                {
                    return Query(s, r);
                }
            });
            api.MapGet("/restaurant", (HttpRequest r) =>
            {
                lock (s)
                {
                    var restaurant = s.Restaurant(Q(r, "id"));
                    return restaurant == null ? Store.Fail(404, "not_found", "No such restaurant.") : Store.Out(new { data = restaurant });
                }
            });
            api.MapPut("/review", async (HttpRequest r) =>
            {
                var b = await Body(r);
                lock (s)
                {
                    var a = s.Caller(r);
                    var restaurant = s.Restaurant(Q(r, "restaurantid"));
                    if (a == null || restaurant == null)
                    {
                        return a == null ? Store.Fail(401, "unauthorized", "Please sign in.") : Store.Fail(404, "not_found", "No such restaurant.");
                    }
                    var ratings = new[] { "accommodationRating", "comfortabilityRating", "knowledgabilityRating" };
                    if (ratings.Any(f => !(b[f] is JsonValue v && v.TryGetValue<double>(out var d) && d >= 1 && d <= 5)))
                    {
                        // RateRestaurantViewModel shows messages[0].message as text.
                        return Store.Out(new { messages = new[] { new { code = 400, severity = "Error", message = "Each of the three ratings must be from 1 to 5." } } });
                    }
                    var review = new JsonObject
                    {
                        ["date"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture), ["comment"] = S(b, "comment") ?? "",
                        ["reviewerId"] = a.Id, ["reviewerUsername"] = a.Username, ["reviewerLocation"] = Store.Location(a),
                        ["accommodationRating"] = (double)b["accommodationRating"], ["comfortabilityRating"] = (double)b["comfortabilityRating"],
                        ["knowledgabilityRating"] = (double)b["knowledgabilityRating"], ["markedHelpfulBy"] = new JsonArray(),
                        ["allergyFriendlyFor"] = (b["allergyFriendlyFor"] as JsonArray)?.DeepClone() ?? new JsonArray(), ["flaggedCount"] = 0,
                        ["referenceCode"] = S(b, "referenceCode")
                    };
                    restaurant["reviews"].AsArray().Add(review);
                    Store.Recompute(restaurant);
                    ((JsonArray)a.Profile["reviews"]).Add((string)restaurant["_id"]);
                    Store.Award(a, "review", 10, new { restaurantId = (string)restaurant["_id"] });
                    return Store.Out(new { data = review });
                }
            });
            MapReviewMark(api, s, "giveprops", (a, restaurant, review) =>
            {
                var by = review["markedHelpfulBy"].AsArray();
                if (!by.Any(x => (string)x["username"] == a.Username))
                {
                    by.Add(new JsonObject { ["username"] = a.Username, ["date"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) });
                    ((JsonArray)a.Profile["markedHelpful"]).Add(new JsonObject { ["restaurantId"] = (string)restaurant["_id"], ["byUser"] = (string)review["reviewerUsername"] });
                    var reviewer = s.Find((string)review["reviewerUsername"]);
                    reviewer.Profile["helpfulCount"] = (int)reviewer.Profile["helpfulCount"] + 1;
                }
            });
            MapReviewMark(api, s, "removeprops", (a, restaurant, review) =>
            {
                var mark = review["markedHelpfulBy"].AsArray().FirstOrDefault(x => (string)x["username"] == a.Username);
                if (mark != null)
                {
                    review["markedHelpfulBy"].AsArray().Remove(mark);
                    var mine = (JsonArray)a.Profile["markedHelpful"];
                    mine.Remove(mine.FirstOrDefault(x => (string)x["restaurantId"] == (string)restaurant["_id"] && (string)x["byUser"] == (string)review["reviewerUsername"]));
                    var reviewer = s.Find((string)review["reviewerUsername"]);
                    reviewer.Profile["helpfulCount"] = Math.Max(0, (int)reviewer.Profile["helpfulCount"] - 1);
                }
            });
            MapReviewMark(api, s, "flag", (a, restaurant, review) =>
            {
                if (Flag(a, restaurant, review) == null)
                {
                    ((JsonArray)a.Profile["flaggedReviews"]).Add(new JsonObject { ["date"] = (string)review["date"], ["restaurantId"] = (string)restaurant["_id"], ["reviewer"] = (string)review["reviewerUsername"] });
                    review["flaggedCount"] = (int)review["flaggedCount"] + 1;
                }
            });
            MapReviewMark(api, s, "unflag", (a, restaurant, review) =>
            {
                var flag = Flag(a, restaurant, review);
                if (flag != null)
                {
                    ((JsonArray)a.Profile["flaggedReviews"]).Remove(flag);
                    review["flaggedCount"] = Math.Max(0, (int)review["flaggedCount"] - 1);
                }
            });

            // ---- Google's geocoding, from the places table ----
            app.MapGet("/maps/api/geocode/json", (HttpRequest r) =>
            {
                lock (s)
                {
                    // The address is looked up only in the seeded places table, and no key
                    // parameter is read. Google's Geocoding API, by contrast, answers
                    // REQUEST_DENIED when a request has no valid key.
                    var p = s.Geocode(Q(r, "address"));
                    if (p == null)
                    {
                        return Store.Out(new { results = new object[0], status = "ZERO_RESULTS" });
                    }
                    var types = new[] { (string)p["type"], "political" };
                    // The single result carries only types, formatted_address and
                    // geometry.location, and formatted_address is the places table's name as
                    // stored. Google's reply also gives fields such as address_components,
                    // place_id and a viewport in geometry.
                    return Store.Out(new { results = new[] { new { types, formatted_address = (string)p["name"], geometry = new { location = new { lat = (double)p["lat"], lng = (double)p["lng"] } } } }, status = "OK" });
                }
            });
            return app;
        }

        static string Q(HttpRequest r, string key)
        {
            return r.Query[key].ToString();
        }

        static string S(JsonObject body, string key)
        {
            return body[key] is JsonValue v && v.TryGetValue<string>(out var text) ? text : null;
        }

        static async Task<JsonObject> Body(HttpRequest r)
        {
            try
            {
                return (await JsonNode.ParseAsync(r.Body)) as JsonObject ?? new JsonObject();
            }
            catch (System.Text.Json.JsonException)
            {
                return new JsonObject();
            }
        }

        static IResult Register(Store s, JsonObject b, string missing, Func<Account> create)
        {
            if (missing != null)
            {
                return Store.Out(new { messages = new[] { Store.Msg(400, "missing_field", $"Please enter {missing}.") } });
            }
            if (s.Find(S(b, "username")) != null)
            {
                return Store.Out(new { messages = new[] { Store.Msg(409, "username_taken", "That user name is taken.") } });
            }
            return Store.Out(s.Login(create()));
        }

        static IResult Profile(Store s, Account a)
        {
            return Store.Out(new { data = new { account = new { username = a.Username }, profile = a.Profile, ad = s.Seed["ad"] }, messages = new { messages = new object[0] } });
        }

        static JsonNode Flag(Account a, JsonObject restaurant, JsonObject review)
        {
            return ((JsonArray)a.Profile["flaggedReviews"]).FirstOrDefault(x => (string)x["restaurantId"] == (string)restaurant["_id"]
                && (string)x["reviewer"] == (string)review["reviewerUsername"] && Store.Date((string)x["date"]) == Store.Date((string)review["date"]));
        }

        /// POST profile/{path}?{key}= (bearer): adds the value to, or removes it from, the profile list.
        static void MapListToggle(RouteGroupBuilder api, Store s, string path, string list, string key, bool add, Func<string, bool> exists)
        {
            api.MapPost("/profile/" + path, (HttpRequest r) =>
            {
                lock (s)
                {
                    var a = s.Caller(r);
                    var value = Q(r, key);
                    if (a == null || !exists(value))
                    {
                        return a == null ? Store.Fail(401, "unauthorized", "Please sign in.") : Store.Fail(404, "not_found", $"No such {key}.");
                    }
                    var items = (JsonArray)a.Profile[list];
                    var current = items.FirstOrDefault(x => string.Equals((string)x, value, StringComparison.OrdinalIgnoreCase));
                    if (add && current == null)
                    {
                        items.Add(value);
                    }
                    else if (!add && current != null)
                    {
                        items.Remove(current);
                    }
                    return Store.Out(new { data = new Dictionary<string, JsonNode> { [list] = items } });
                }
            });
        }

        /// POST review/{path}?restaurantid=&amp;reviewer=&amp;date= (bearer): the review marks of IReviewService.
        static void MapReviewMark(RouteGroupBuilder api, Store s, string path, Action<Account, JsonObject, JsonObject> change)
        {
            api.MapPost("/review/" + path, (HttpRequest r) =>
            {
                lock (s)
                {
                    var a = s.Caller(r);
                    var restaurant = s.Restaurant(Q(r, "restaurantid"));
                    var review = Store.Review(restaurant, Q(r, "reviewer"), Q(r, "date"));
                    if (a == null || review == null)
                    {
                        return a == null ? Store.Fail(401, "unauthorized", "Please sign in.") : Store.Fail(404, "not_found", "No such review.");
                    }
                    change(a, restaurant, review);
                    return Store.Out(new { data = review });
                }
            });
        }

        /// GET restaurant/query: within distance miles of the geocoded ziporcity (else of location),
        /// matching description text and every allergy name, sorted, then paged by skip and take.
        static IResult Query(Store s, HttpRequest r)
        {
            var miles = double.TryParse(Q(r, "distance"), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 20;
            int.TryParse(Q(r, "skip"), out var skip);
            var take = int.TryParse(Q(r, "take"), out var t) && t > 0 ? t : 25;
            double? lat = null, lon = null;
            var place = s.Geocode(Q(r, "ziporcity"));
            if (place != null && (string)place["type"] != "country")
            {
                lat = (double)place["lat"];
                lon = (double)place["lng"];
            }
            else
            {
                var parts = Q(r, "location").Split(',');
                if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var la) && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lo))
                {
                    lat = la;
                    lon = lo;
                }
            }
            if (lat == null)
            {
                return Store.Out(new { data = new object[0], paging = new { count = 0, skip, take }, sort = new { count = 0 }, messages = new[] { Store.Msg(404, "location_not_found", "We could not find that location.") } });
            }
            var text = Q(r, "description").Trim();
            var allergies = Q(r, "allergynames").Split(',').Select(x => x.Trim()).Where(x => x != "").ToList();
            var found = s.Restaurants
                .Select(x => (R: x, Miles: Store.Miles(lat.Value, lon.Value, (double)x["address"]["latitude"], (double)x["address"]["longitude"])))
                .Where(x => x.Miles <= miles)
                .Where(x => text == "" || new[] { (string)x.R["name"], (string)x.R["description"] }.Concat(x.R["cuisines"].AsArray().Select(c => (string)c["name"]))
                    .Any(f => f != null && f.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
                .Where(x => allergies.All(n => x.R["allergyFriendlyFor"].AsArray().Any(f => string.Equals((string)f["name"], n, StringComparison.OrdinalIgnoreCase))))
                .ToList();
            IEnumerable<(JsonObject R, double Miles)> sorted;
            switch (Q(r, "sort").ToLowerInvariant())
            {
                case "rating": sorted = found.OrderByDescending(x => (double)x.R["overallRating"]).ThenBy(x => x.Miles); break;
                case "reviews": sorted = found.OrderByDescending(x => (int)x.R["reviewCount"]).ThenBy(x => x.Miles); break;
                case "name": sorted = found.OrderBy(x => (string)x.R["name"]); break;
                default: sorted = found.OrderBy(x => x.Miles); break;
            }
            var page = sorted.Skip(Math.Max(0, skip)).Take(take).Select(x =>
            {
                var item = x.R.DeepClone().AsObject();
                item["distance"] = Math.Round(x.Miles, 2);
                return item;
            }).ToList();
            return Store.Out(new { data = page, paging = new { count = found.Count, skip, take }, sort = new { count = found.Count } });
        }
    }
}
