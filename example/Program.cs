// Security's example: one caller's use of the library, run against the stand-in server of
// stubs/UserServices. Arguments: the server's base URI (ending in /), the whitelisted key, and
// the new org's name and owner (niuaId, first name, last name, email).
using NationalInstruments.SystemLink.Auth;
using NationalInstruments.SystemLink.Logging;

// Creates an org and its owner, reads the system org, and issues a session key for the new owner
// that is limited to the org's default workspace. It then authenticates with that key and with a
// wrong one, puts and lists workspaces with the key, and splits two resources by a tag:read check.
// The calls that create orgs, read the system org and make the session key send the whitelisted
// key. The auth and workspace calls send the session key's secret. Each step prints one line. The
// exit code is 2 for a usage error, 1 for any exception and 0 for success.
if (args.Length != 7)
{
    Console.Error.WriteLine("Usage: Example <base URI/> <whitelisted key> <org name> <niuaId> <first name> <last name> <email>");
    return 2;
}
var whitelistedKey = args[1];
var client = new UserServicesClient(new Uri(args[0]), new HttpClient(), new ConsoleLogger());
try
{
    var org = await client.CreateOrgAsync(whitelistedKey,
        new CreateOrgRequest(args[2], new CreateOrgOwnerRequest(args[3], args[4], args[5], args[6])));
    Console.WriteLine($"Created org {org.Name} ({org.Id}), owner {org.Owner.FirstName} {org.Owner.LastName} ({org.Owner.Id}), workspaces: {Names(org.Workspaces)}");

    var systemOrg = await client.GetSystemLinkOrgAsync(whitelistedKey);
    Console.WriteLine($"System org {systemOrg.Name} ({systemOrg.Id}), owner {systemOrg.Owner.Email}, workspaces: {Names(systemOrg.Workspaces)}");

    // First throws if the org came back with no default workspace, and the catch below then
    // reports that and exits with 1.
    var workspace = org.Workspaces.First(w => w.Default);
    var policy = new AuthPolicy(new[] { new AuthStatement(new[] { "tag:*" }, new[] { "sensor-*" }, workspace.Id) });
    var request = new CreateSessionKeyRequest.Builder().WithUserId(org.Owner.Id).WithPolicies(new[] { policy }).Build();
    var sessionKey = await client.CreateSessionKeyAsync(whitelistedKey, request);
    Console.WriteLine($"Session key for {org.Owner.FirstName}, expires {sessionKey.Expiry:u}");

    var auth = await client.AuthAsync(sessionKey.Secret);
    Console.WriteLine($"Auth: {auth.Status}, user {auth.User.Login} in org {auth.Org.Name}, default workspace {auth.DefaultWorkspace.Name}, " +
        $"policies: {string.Join("; ", auth.Policies.SelectMany(p => p.Statements).Select(s => $"{string.Join(",", s.Actions)} on {string.Join(",", s.Resource)} in {s.Workspace}"))}");
    // A wrong key does not throw; the client gives back a result whose Status and FailureReason
    // describe the refusal.
    var refused = await client.AuthAsync("not-a-key");
    Console.WriteLine($"Auth of a wrong key: {refused.Status}, {refused.FailureReason}");

    // A fresh random id means no existing workspace has this id. The new workspace is enabled and
    // is not the default.
    var lab = await client.PutWorkspaceAsync(sessionKey.Secret, new WorkspaceDefinition(Guid.NewGuid().ToString("N"), "Lab", true, false));
    Console.WriteLine($"Put workspace {lab.Name} ({lab.Id})");
    var list = await client.ListWorkspacesAsync(sessionKey.Secret);
    Console.WriteLine($"{list.TotalCount} workspaces: {Names(list.Workspaces)}");

    // sensor-1 fits the sensor-* pattern granted above through tag:*, and pump-1 fits no pattern,
    // so one lands on each side of the split.
    var split = PolicyEvaluator.SplitResources(
        new[] { new ResourceId("sensor-1", workspace.Id), new ResourceId("pump-1", workspace.Id) }, "tag:read", auth.Policies);
    Console.WriteLine($"tag:read allowed on: {string.Join(", ", split.AuthorizedResourceIds.Select(r => r.Resource))}; " +
        $"refused on: {string.Join(", ", split.UnauthorizedResourceIds.Select(r => r.Resource))}");
    return 0;
}
catch (Exception ex)
{
    // The client's errors name the failed call in Message and carry the cause as InnerException,
    // so both are printed when there is an inner one.
    Console.Error.WriteLine($"Error: {ex.Message}{(ex.InnerException == null ? "" : " (" + ex.InnerException.Message + ")")}");
    return 1;
}

static string Names(IEnumerable<WorkspaceDefinition> workspaces) =>
    string.Join(", ", workspaces.Select(w => w.Name + (w.Default ? " (default)" : "")));

/// <summary>The library's callers hand in a logger; this one writes to the console.</summary>
class ConsoleLogger : ILogger
{
    public void LogInfo(string message) => Console.WriteLine("info: " + message);
    public void LogError(string message) => Console.Error.WriteLine("error: " + message);
    public void LogMetric(string name, long value) => Console.WriteLine($"metric: {name} = {value}");
}
