// A stand-in for the auth and user-services server that Security's UserServicesClient calls. It is
// not that server: it keeps orgs, users, workspaces and session keys in memory, serves only the
// routes the client uses, and loses everything when it stops.
// Start: dotnet run --project stubs/UserServices -- --urls http://127.0.0.1:5080 --ApiKey <whitelisted key>
// (or set the ApiKey environment variable). The system org's administrator comes from appsettings.json.
using System.Security.Cryptography;

var app = WebApplication.CreateBuilder(args).Build();
var whitelistedKey = app.Configuration["ApiKey"];
if (string.IsNullOrEmpty(whitelistedKey))
{
    throw new InvalidOperationException("Set the whitelisted API key with --ApiKey or the ApiKey environment variable.");
}
var admin = app.Configuration.GetSection("Admin");

var gate = new object();
var orgs = new Dictionary<string, Org>();
var sessions = new Dictionary<string, Session>();

string NewId() => Guid.NewGuid().ToString("N");
string Key(HttpRequest request) => request.Headers["x-ni-api-key"].ToString();
Session? LiveSession(HttpRequest request) =>
    sessions.TryGetValue(Key(request), out var session) && session.Expiry > DateTime.UtcNow ? session : null;
Org OrgOf(User user) => orgs.Values.First(o => o.Id == user.OrgId);

Org AddOrg(string name, Owner owner)
{
    var orgId = NewId();
    var user = new User(NewId(), orgId, owner.NiuaId!, owner.Email!, owner.FirstName!, owner.LastName!, owner.Email!);
    return orgs[name] = new Org(orgId, name, user, new List<Workspace> { new(NewId(), "Default", true, true) });
}

object OrgAnswer(Org org) => new
{
    org.Id,
    org.Name,
    Owner = new { org.Owner.Id, org.Owner.NiuaId, org.Owner.FirstName, org.Owner.LastName, org.Owner.Email },
    org.Workspaces
};

app.MapPost("/niuser/v1/orgs", (HttpRequest request, CreateOrg body) =>
{
    if (Key(request) != whitelistedKey) return Results.Unauthorized();
    var owner = body.Owner;
    if (string.IsNullOrEmpty(body.Name) || owner == null || new[] { owner.NiuaId, owner.FirstName, owner.LastName, owner.Email }.Any(string.IsNullOrEmpty))
        return Results.BadRequest("The org needs a name and an owner with niuaId, firstName, lastName and email.");
    lock (gate)
    {
        if (orgs.ContainsKey(body.Name)) return Results.Conflict($"An org named {body.Name} exists.");
        return Results.Ok(OrgAnswer(AddOrg(body.Name, owner)));
    }
});

app.MapGet("/niuser/v1/orgs/{name}", (HttpRequest request, string name) =>
{
    if (Key(request) != whitelistedKey) return Results.Unauthorized();
    lock (gate)
    {
        // No install step makes the system org, so its first read does.
        var org = orgs.GetValueOrDefault(name)
            ?? AddOrg(name, new Owner(admin["NiuaId"], admin["FirstName"], admin["LastName"], admin["Email"]));
        return Results.Ok(OrgAnswer(org));
    }
});

app.MapPost("/niauth/v1/session-keys", (HttpRequest request, SessionKeyRequest body) =>
{
    if (Key(request) != whitelistedKey) return Results.Unauthorized();
    if (body.PolicyIds?.Count > 0) return Results.BadRequest("This server stores no policies, so no policy id is known.");
    lock (gate)
    {
        // Every user here owns an org, so users are found through their orgs.
        var user = body.UserId != null ? orgs.Values.Select(o => o.Owner).FirstOrDefault(u => u.Id == body.UserId)
            : body.OrgId != null ? orgs.Values.FirstOrDefault(o => o.Id == body.OrgId)?.Owner
            : null;
        if (user == null) return Results.NotFound("No such org or user.");
        var secret = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        var expiry = DateTime.UtcNow.AddSeconds(body.Duration ?? 3600);
        sessions[secret] = new Session(user, expiry, body.Policies ?? new List<Policy>());
        return Results.Ok(new { secret, expiry });
    }
});

app.MapGet("/niauth/v1/auth", (HttpRequest request) =>
{
    lock (gate)
    {
        if (LiveSession(request) is not { } session) return Results.Unauthorized();
        var org = OrgOf(session.User);
        return Results.Ok(new
        {
            session.User,
            Org = new { org.Id, org.Name, OwnerId = org.Owner.Id },
            org.Workspaces,
            session.Policies
        });
    }
});

app.MapPut("/niuser/v1/workspaces/{id}", (HttpRequest request, string id, Workspace body) =>
{
    lock (gate)
    {
        if (LiveSession(request) is not { } session) return Results.Unauthorized();
        if (body.Id != id || string.IsNullOrEmpty(body.Name)) return Results.BadRequest("The body needs the path's id and a name.");
        var workspaces = OrgOf(session.User).Workspaces;
        var index = workspaces.FindIndex(w => w.Id == id);
        if (index < 0) workspaces.Add(body); else workspaces[index] = body;
        return Results.Ok(body);
    }
});

app.MapGet("/niuser/v1/workspaces", (HttpRequest request) =>
{
    lock (gate)
    {
        if (LiveSession(request) is not { } session) return Results.Unauthorized();
        var workspaces = OrgOf(session.User).Workspaces;
        return Results.Ok(new { TotalCount = workspaces.Count, Workspaces = workspaces });
    }
});

app.Run();

record Owner(string? NiuaId, string? FirstName, string? LastName, string? Email);
record CreateOrg(string? Name, Owner? Owner);
record User(string Id, string OrgId, string NiuaId, string Login, string FirstName, string LastName, string Email);
record Workspace(string Id, string Name, bool Enabled, bool Default);
record Org(string Id, string Name, User Owner, List<Workspace> Workspaces);
record Statement(List<string> Actions, List<string> Resource, string Workspace);
record Policy(List<Statement> Statements);
record SessionKeyRequest(string? OrgId, string? UserId, List<string>? PolicyIds, List<Policy>? Policies, int? Duration);
record Session(User User, DateTime Expiry, List<Policy> Policies);
