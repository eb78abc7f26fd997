/*
 * Checks UserServicesClient against FakeServer. Each test sets how the server answers, calls the
 * client through NoWaitClient, and then checks both the parsed result and the recorded request:
 * method, path, x-ni-api-key and JSON body. Beyond each endpoint's mapping, the tests cover the
 * client's caching of auth results and session keys and the session-key builder's argument checks.
 * They also cover retries: transient failures are retried, and when they never end, or when a
 * failure is not transient, the client throws an HttpRequestException that names the call.
 */
using System.Net;
using System.Text.Json;
using NationalInstruments.SystemLink.Auth;
using Xunit;

namespace Security.Tests
{
    public class UserServicesClientTests
    {
        private static readonly object AuthBody = new
        {
            user = new { id = "u1", orgId = "o1", niuaId = "n1", login = "ann@acme.test", firstName = "Ann", lastName = "Lee", email = "ann@acme.test" },
            org = new { id = "o1", name = "Acme", ownerId = "u1" },
            workspaces = new[]
            {
                new { id = "w1", name = "Default", enabled = true, @default = true },
                new { id = "w2", name = "Lab", enabled = false, @default = false }
            },
            policies = new[] { new { statements = new[] { new { actions = new[] { "tag:read" }, resource = new[] { "*" }, workspace = "w1" } } } }
        };

        private static readonly object OrgBody = new
        {
            id = "o1",
            name = "Acme",
            owner = new { id = "u1", niuaId = "n1", firstName = "Ann", lastName = "Lee", email = "ann@acme.test" },
            workspaces = new[] { new { id = "w1", name = "Default", enabled = true, @default = true } }
        };

        /// <summary>
        /// Parses a recorded body so tests can check single properties instead of whole strings.
        /// </summary>
        private static JsonElement Json(string body) => JsonDocument.Parse(body).RootElement;

        [Fact]
        public async Task AuthAsync_ValidKey_GivesUserOrgWorkspacesAndPolicies_ThenServesFromCache()
        {
            var server = new FakeServer { Answer = _ => FakeServer.Reply(HttpStatusCode.OK, AuthBody) };
            var client = new NoWaitClient(server);

            var result = await client.AuthAsync("key-1");
            // The second call with the same key is served from the client's cache: the same object
            // comes back and only one request is recorded.
            var again = await client.AuthAsync("key-1");

            Assert.Equal(AuthStatus.Success, result.Status);
            Assert.Equal(new AuthUser("u1", "o1", "n1", "ann@acme.test", "Ann", "Lee", "ann@acme.test"), result.User);
            Assert.Equal(new AuthOrg("o1", "Acme", "u1"), result.Org);
            Assert.Equal("w1", result.DefaultWorkspace.Id);
            Assert.False(result.GetWorkspace("w2").Enabled);
            Assert.Null(result.GetWorkspace("w3"));
            Assert.True(PolicyEvaluator.IsAllowed(new ResourceId("r1", "w1"), "tag:read", result.Policies));
            Assert.Same(result, again);
            Assert.Equal(new SentRequest("GET", "/niauth/v1/auth", "key-1", null), Assert.Single(server.Sent));
        }

        [Fact]
        public async Task AuthAsync_RefusedKeyIsAFailureResult_AnotherStatusThrows()
        {
            // Answers 401 for the key bad and 403 for any other key, so the two outcomes can be
            // told apart.
            var server = new FakeServer { Answer = r => FakeServer.Reply(r.ApiKey == "bad" ? HttpStatusCode.Unauthorized : HttpStatusCode.Forbidden) };
            var client = new NoWaitClient(server);

            var refused = await client.AuthAsync("bad");

            // A 401 becomes a Failure result with no user and an empty workspace list, while the
            // 403 below is thrown as InvalidOperationException.
            Assert.Equal(AuthStatus.Failure, refused.Status);
            Assert.Equal("API Key is not valid", refused.FailureReason);
            Assert.Null(refused.User);
            Assert.Empty(refused.Workspaces);
            await Assert.ThrowsAsync<InvalidOperationException>(() => client.AuthAsync("other"));
        }

        [Fact]
        public async Task CreateOrgAsync_PostsNameAndOwner_GivesOrgWithOwnerAndWorkspaces()
        {
            var server = new FakeServer { Answer = _ => FakeServer.Reply(HttpStatusCode.OK, OrgBody) };
            var client = new NoWaitClient(server);

            var org = await client.CreateOrgAsync("admin-key",
                new CreateOrgRequest("Acme", new CreateOrgOwnerRequest("n1", "Ann", "Lee", "ann@acme.test")));

            var sent = Assert.Single(server.Sent);
            Assert.Equal(("POST", "/niuser/v1/orgs", "admin-key"), (sent.Method, sent.Path, sent.ApiKey));
            var body = Json(sent.Body);
            Assert.Equal("Acme", body.GetProperty("name").GetString());
            Assert.Equal("n1", body.GetProperty("owner").GetProperty("niuaId").GetString());
            Assert.Equal("ann@acme.test", body.GetProperty("owner").GetProperty("email").GetString());
            Assert.Equal(("o1", "Acme"), (org.Id, org.Name));
            Assert.Equal(("u1", "n1", "Lee"), (org.Owner.Id, org.Owner.NiuaId, org.Owner.LastName));
            // Record equality compares all four fields, so the JSON's enabled and default flags
            // must land on the right properties.
            Assert.Equal(new WorkspaceDefinition("w1", "Default", true, true), Assert.Single(org.Workspaces));
        }

        [Fact]
        public async Task SystemOrgRead_GetsTheFixedOrgRoute()
        {
            // The answer echoes the last path segment as the org name, so the test can check the
            // path against whatever name the client asks for.
            var server = new FakeServer
            {
                Answer = r => FakeServer.Reply(HttpStatusCode.OK, new
                {
                    id = "o0",
                    name = Uri.UnescapeDataString(r.Path.Split('/').Last()),
                    owner = new { id = "u0", niuaId = "n0", firstName = "Ad", lastName = "Min", email = "admin@acme.test" },
                    workspaces = Array.Empty<object>()
                })
            };

            var org = await new NoWaitClient(server).GetSystemLinkOrgAsync("admin-key");

            var sent = Assert.Single(server.Sent);
            Assert.Equal(("GET", "admin-key"), (sent.Method, sent.ApiKey));
            // The org name is escaped in the path, so escaping the parsed name must give back the
            // same segment.
            Assert.Equal("/niuser/v1/orgs/" + Uri.EscapeDataString(org.Name), sent.Path);
            Assert.Equal(("o0", "u0"), (org.Id, org.Owner.Id));
            Assert.Empty(org.Workspaces);
        }

        [Fact]
        public async Task PutWorkspaceAsync_PutsTheDefinitionUnderItsId_GivesTheStoredOne()
        {
            // Answers with the very body it was sent, so the stored definition equals what the
            // client serialized.
            var server = new FakeServer { Answer = r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(r.Body) } };

            var stored = await new NoWaitClient(server).PutWorkspaceAsync("key-1", new WorkspaceDefinition("w2", "Lab", true, false));

            var sent = Assert.Single(server.Sent);
            Assert.Equal(("PUT", "/niuser/v1/workspaces/w2", "key-1"), (sent.Method, sent.Path, sent.ApiKey));
            // The exact string pins camelCase names, field order and the lowercase default key.
            Assert.Equal("""{"id":"w2","name":"Lab","enabled":true,"default":false}""", sent.Body);
            Assert.Equal(new WorkspaceDefinition("w2", "Lab", true, false), stored);
        }

        [Fact]
        public async Task ListWorkspacesAsync_GivesWorkspacesAndTheirCount()
        {
            var server = new FakeServer
            {
                Answer = _ => FakeServer.Reply(HttpStatusCode.OK, new
                {
                    totalCount = 2,
                    workspaces = new[] { new { id = "w1", name = "Default", enabled = true, @default = true }, new { id = "w2", name = "Lab", enabled = true, @default = false } }
                })
            };

            var list = await new NoWaitClient(server).ListWorkspacesAsync("key-1");

            Assert.Equal(new SentRequest("GET", "/niuser/v1/workspaces", "key-1", null), Assert.Single(server.Sent));
            Assert.Equal(2, list.TotalCount);
            Assert.Equal(new[] { "w1", "w2" }, list.Workspaces.Select(w => w.Id));
        }

        private static FakeServer SessionKeyServer(TimeSpan lifetime)
        {
            var server = new FakeServer();
            // The secret carries the number of requests received so far, so the first key is
            // secret-1 and each new request gives a new secret; expiry is now plus the given
            // lifetime.
            server.Answer = _ => FakeServer.Reply(HttpStatusCode.OK,
                new { secret = "secret-" + server.Sent.Count, expiry = DateTime.UtcNow.Add(lifetime) });
            return server;
        }

        private static readonly AuthPolicy ReadPolicy = new AuthPolicy(new[] { new AuthStatement(new[] { "tag:read" }, new[] { "*" }, "w1") });

        [Fact]
        public async Task CreateSessionKeyAsync_WithCaching_GivesTheSameKeyAgain()
        {
            var server = SessionKeyServer(TimeSpan.FromHours(1));
            var client = new NoWaitClient(server);
            var request = new CreateSessionKeyRequest.Builder().WithUserId("u1").WithPolicies(new[] { ReadPolicy }).Build();

            var first = await client.CreateSessionKeyAsync("admin-key", request);
            // A separately built request with equal user and policies still hits the cache, so a
            // cached key is found by the request's content, not by the instance.
            var second = await client.CreateSessionKeyAsync("admin-key",
                new CreateSessionKeyRequest.Builder().WithUserId("u1").WithPolicies(new[] { ReadPolicy }).Build());

            Assert.Equal("secret-1", first.Secret);
            Assert.Same(first, second);
            var sent = Assert.Single(server.Sent);
            Assert.Equal(("POST", "/niauth/v1/session-keys", "admin-key"), (sent.Method, sent.Path, sent.ApiKey));
            var body = Json(sent.Body);
            Assert.Equal("u1", body.GetProperty("userId").GetString());
            // Caching is sent as true without WithCaching being called, so caching is on by
            // default.
            Assert.True(body.GetProperty("caching").GetBoolean());
            Assert.Equal("w1", body.GetProperty("policies")[0].GetProperty("statements")[0].GetProperty("workspace").GetString());
        }

        [Fact]
        public async Task CreateSessionKeyAsync_NewKey_WhenCachingIsOffOrTheCachedKeyIsNearExpiry()
        {
            var server = SessionKeyServer(TimeSpan.FromHours(1));
            var client = new NoWaitClient(server);
            // With caching off, each call goes to the server, and the ten-minute duration is sent
            // as 600 seconds.
            var request = new CreateSessionKeyRequest.Builder().WithOrgId("o1").WithCaching(false).WithDuration(TimeSpan.FromMinutes(10)).Build();

            var first = await client.CreateSessionKeyAsync("admin-key", request);
            var second = await client.CreateSessionKeyAsync("admin-key", request);

            Assert.NotEqual(first.Secret, second.Secret);
            Assert.Equal(600, Json(server.Sent.First().Body).GetProperty("duration").GetInt32());

            // With caching on but a four-minute lifetime, the cached key counts as near expiry, so
            // the second call asks again; the one-hour key in the test above was reused.
            var shortServer = SessionKeyServer(TimeSpan.FromMinutes(4));
            var shortClient = new NoWaitClient(shortServer);
            var cached = new CreateSessionKeyRequest.Builder().WithOrgId("o1").Build();
            await shortClient.CreateSessionKeyAsync("admin-key", cached);
            await shortClient.CreateSessionKeyAsync("admin-key", cached);
            Assert.Equal(2, shortServer.Sent.Count);
        }

        [Fact]
        public void SessionKeyBuilder_RefusesBadRequests()
        {
            // The builder needs exactly one of org id and user id, and it refuses a duration while
            // caching is on. WithDuration itself throws for 25 hours, before Build is reached.
            Assert.Throws<ArgumentException>(() => new CreateSessionKeyRequest.Builder().Build());
            Assert.Throws<ArgumentException>(() => new CreateSessionKeyRequest.Builder().WithOrgId("o1").WithUserId("u1").Build());
            Assert.Throws<ArgumentException>(() => new CreateSessionKeyRequest.Builder().WithUserId("u1").WithDuration(TimeSpan.FromMinutes(5)).Build());
            Assert.Throws<ArgumentException>(() => new CreateSessionKeyRequest.Builder().WithDuration(TimeSpan.FromHours(25)));
            // 90.6 seconds becomes 91, so Duration is held in whole seconds.
            Assert.Equal(91, new CreateSessionKeyRequest.Builder().WithUserId("u1").WithCaching(false)
                .WithDuration(TimeSpan.FromSeconds(90.6)).Build().Duration);
        }

        [Fact]
        public async Task TransientFailures_AreRetried_ThenSucceed()
        {
            var logger = new TestLogger();
            var server = new FakeServer();
            // The answer depends on the request count: first a 503, then a thrown connection
            // error, then success, so both kinds of transient failure are exercised.
            server.Answer = _ => server.Sent.Count switch
            {
                1 => FakeServer.Reply(HttpStatusCode.ServiceUnavailable),
                2 => throw new HttpRequestException("connection reset"),
                _ => FakeServer.Reply(HttpStatusCode.OK, OrgBody)
            };

            var org = await new NoWaitClient(server, logger).GetSystemLinkOrgAsync("admin-key");

            Assert.Equal("Acme", org.Name);
            Assert.Equal(3, server.Sent.Count);
            // Each retry is logged with its attempt number out of 9 and its cause, either the
            // status name or the exception message.
            Assert.Contains(logger.Lines, l => l.StartsWith("info Request attempt 1 of 9") && l.Contains("ServiceUnavailable"));
            Assert.Contains(logger.Lines, l => l.StartsWith("info Request attempt 2 of 9") && l.Contains("connection reset"));
        }

        [Fact]
        public async Task Failures_ThatNeverEndOrAreNotTransient_ThrowNamingTheCall()
        {
            var server = new FakeServer { Answer = _ => FakeServer.Reply(HttpStatusCode.ServiceUnavailable) };
            // A server that always answers 503 gets 10 requests before the client throws with the
            // call's name and an inner error.
            var endless = await Assert.ThrowsAsync<HttpRequestException>(() => new NoWaitClient(server).ListWorkspacesAsync("key-1"));
            Assert.Equal("Error when getting workspaces", endless.Message);
            Assert.Contains("after 9 attempts", endless.InnerException.Message);
            Assert.Equal(10, server.Sent.Count);

            var conflict = new FakeServer { Answer = _ => FakeServer.Reply(HttpStatusCode.Conflict) };
            var refused = await Assert.ThrowsAsync<HttpRequestException>(() => new NoWaitClient(conflict).CreateOrgAsync("admin-key",
                new CreateOrgRequest("Acme", new CreateOrgOwnerRequest("n1", "Ann", "Lee", "ann@acme.test"))));
            // A 409 is not retried: after one request, the client throws the error that names the
            // call.
            Assert.Equal("Error when creating org", refused.Message);
            Assert.Single(conflict.Sent);
        }
    }
}
