// A plain stand-in for an NVX device, not the device: enough of its HTTPS REST API for the library and its
// example to run here. It listens on 127.0.0.1 only, with a self-signed certificate made at start, and keeps
// its state, loaded from device.json, in memory.
// Usage: NvxDevice PORT USER PASSWORD
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;

int port = int.Parse(args[0]);
string user = args[1], password = args[2];
var state = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "device.json")))!.AsObject();
var sessions = new ConcurrentDictionary<string, bool>();

var certificate = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
    .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port, l => l.UseHttps(certificate)));
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

bool HasSession(HttpContext ctx) => ctx.Request.Cookies.TryGetValue("session", out var id) && sessions.ContainsKey(id);

app.MapGet("/userlogin.html", () => Results.Content(
    "<html><body><form method=\"post\"><input name=\"login\"><input name=\"passwd\" type=\"password\"></form></body></html>",
    "text/html"));

app.MapPost("/userlogin.html", async (HttpContext ctx) =>
{
    var form = await ctx.Request.ReadFormAsync();
    if (form["login"] != user || form["passwd"] != password)
        return Results.StatusCode(403);
    string id = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    sessions[id] = true;
    ctx.Response.Cookies.Append("session", id, new CookieOptions { Secure = true, HttpOnly = true });
    return Results.Ok();
});

app.MapGet("/Device/{**path}", (HttpContext ctx, string path) =>
{
    if (!HasSession(ctx))
        return Results.StatusCode(401);
    string[] names = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
    JsonNode? node = state["Device"];
    foreach (string name in names)
        node = (node as JsonObject)?[name];
    if (node == null)
        return Results.NotFound();
    node = node.DeepClone();
    foreach (string name in names.Reverse().Append("Device"))
        node = new JsonObject { [name] = node };
    return Results.Content(node.ToJsonString(), "application/json");
});

app.MapPost("/Device/{**path}", async (HttpContext ctx, string path) =>
{
    if (!HasSession(ctx))
        return Results.StatusCode(401);
    var posted = (await JsonNode.ParseAsync(ctx.Request.Body))!.AsObject();
    var results = new List<object>();
    Apply(posted, state, string.Empty, results);
    var action = new { Operation = "SetPartial", TargetObject = path.Split('/').Last(), Results = results };
    return Results.Json(new { Actions = new[] { action } }, JsonSerializerOptions.Default);
});

app.MapGet("/logout", (HttpContext ctx) =>
{
    if (ctx.Request.Cookies.TryGetValue("session", out var id))
        sessions.TryRemove(id, out _);
    return Results.Ok();
});

app.Run();

// Stores each leaf of the posted tree where the state has that property; a leaf it lacks is refused.
static void Apply(JsonObject posted, JsonObject? target, string path, List<object> results)
{
    foreach (var (name, value) in posted.ToList())
    {
        if (value is JsonObject child)
        {
            Apply(child, target?[name] as JsonObject, path.Length == 0 ? name : path + "." + name, results);
        }
        else if (target != null && target.ContainsKey(name) && target[name] is not JsonObject)
        {
            target[name] = value?.DeepClone();
            results.Add(new { Path = path, Property = name, StatusId = 0, StatusInfo = "OK" });
        }
        else
        {
            results.Add(new { Path = path, Property = name, StatusId = -1, StatusInfo = $"No property {name} at {path}" });
        }
    }
}
