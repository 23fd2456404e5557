// Small working replacement of the marker server: markers near a point, guide markers, likes, the
// ARCore version and the media files, from data/. Start it with --urls (loopback) and optionally
// --data <folder>. Every answer is {code, data, msg}, code 0 for success.
using System.Globalization;
using System.Text.Json.Nodes;

MarkerApp.Build(args).Run();

public static class MarkerApp
{
    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        MarkerStore store = new MarkerStore(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
        app.MapGet("/marker/now/space/list", (HttpRequest request, string longitude, string latitude, string tag) =>
            store.List(request, longitude, latitude, tag));
        app.MapGet("/marker/space/guidance/list", (HttpRequest request) => store.Guidance(request));
        app.MapPost("/marker/digg", (HttpRequest request) => store.Digg(request, true));
        app.MapPost("/marker/digg/cancel", (HttpRequest request) => store.Digg(request, false));
        app.MapGet("/arcore/version", () => MarkerStore.Answer(0, new JsonObject { ["version"] = store.Version }, "ok"));
        app.MapGet("/media/{file}", (string file) => store.Media(file));
        return app;
    }
}

public class MarkerStore
{
    readonly string folder;
    readonly JsonArray markers;
    readonly JsonObject users;
    public readonly string Version;

    public MarkerStore(string folder)
    {
        this.folder = folder;
        markers = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "markers.json"))).AsArray();
        users = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "users.json"))).AsObject();
        Version = (string)JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "version.json")))["version"];
    }

    public static IResult Answer(int code, JsonNode data, string msg)
    {
        return Results.Json(new JsonObject { ["code"] = code, ["data"] = data, ["msg"] = msg });
    }

    /// <summary>The user id of the request's Bearer token, or null.</summary>
    string User(HttpRequest request)
    {
        string token = request.Headers.Authorization.ToString().Replace("Bearer", "").Trim();
        return (string)users[token];
    }

    /// <summary>A marker as the app sees it: media at this server's address, the user's like.</summary>
    JsonObject Shown(JsonObject marker, HttpRequest request, string user)
    {
        JsonObject shown = JsonNode.Parse(marker.ToJsonString().Replace("{server}", request.Scheme + "://" + request.Host)).AsObject();
        shown["userDigged"] = Likers(marker).Contains(user) ? 1 : 0;
        shown.Remove("guide");
        shown.Remove("diggUsers");
        return shown;
    }

    static List<string> Likers(JsonObject marker)
    {
        return marker["diggUsers"]?.AsArray().Select(u => (string)u).ToList() ?? new List<string>();
    }

    public IResult List(HttpRequest request, string longitude, string latitude, string tag)
    {
        if (!double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double lat) ||
            !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
        {
            return Answer(1, null, "bad position");
        }
        string user = User(request);
        JsonArray near = new JsonArray();
        lock (markers)
        {
            foreach (JsonObject marker in markers.Cast<JsonObject>().Where(m => !(bool?)m["guide"] ?? true))
            {
                double distance = Metres(lat, lon, double.Parse((string)marker["publishLatitude"], CultureInfo.InvariantCulture),
                    double.Parse((string)marker["publishLongitude"], CultureInfo.InvariantCulture));
                if (distance <= 1000 && (tag != "1" || (user != null && (string)marker["userId"] == user)))
                {
                    JsonObject shown = Shown(marker, request, user);
                    shown["distance"] = Math.Round(distance, 1);
                    near.Add(shown);
                }
            }
        }
        return Answer(0, near, "ok");
    }

    public IResult Guidance(HttpRequest request)
    {
        string user = User(request);
        lock (markers)
        {
            return Answer(0, new JsonArray(markers.Cast<JsonObject>().Where(m => (bool?)m["guide"] ?? false)
                .Select(m => (JsonNode)Shown(m, request, user)).ToArray()), "ok");
        }
    }

    /// <summary>Likes or unlikes the form's markerId for the token's user.</summary>
    public async Task<IResult> Digg(HttpRequest request, bool like)
    {
        string markerId = request.HasFormContentType ? (string)(await request.ReadFormAsync())["markerId"] : null;
        string user = User(request);
        if (user == null)
        {
            return Answer(401, false, "unknown token");
        }
        lock (markers)
        {
            JsonObject marker = markers.Cast<JsonObject>().FirstOrDefault(m => (string)m["id"] == markerId);
            if (marker == null)
            {
                return Answer(404, false, "unknown marker");
            }
            List<string> likers = Likers(marker);
            if (likers.Contains(user) != like)
            {
                if (like)
                {
                    likers.Add(user);
                }
                else
                {
                    likers.Remove(user);
                }
                marker["diggUsers"] = new JsonArray(likers.Select(u => (JsonNode)u).ToArray());
                marker["diggCount"] = (int)marker["diggCount"] + (like ? 1 : -1);
            }
        }
        return Answer(0, true, "ok");
    }

    public IResult Media(string file)
    {
        string path = Path.Combine(folder, "media", Path.GetFileName(file));
        string type = Path.GetExtension(path) switch { ".png" => "image/png", ".gif" => "image/gif", ".wav" => "audio/wav", _ => "application/octet-stream" };
        return File.Exists(path) ? Results.File(path, type) : Results.NotFound();
    }

    static double Metres(double lat1, double lon1, double lat2, double lon2)
    {
        double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
            Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }
}
