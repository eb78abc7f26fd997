/*
 * Calls the auth and user REST endpoints and turns their JSON into the public org, workspace,
 * session-key and auth result types. Each call appends a route to the base URI and sends through a
 * fallback-over-retry policy that rebuilds the request on every attempt. Most calls rewrap
 * failures as HttpRequestException with a call-specific message, then deserialize into private
 * DTOs and map them. AuthAsync and CreateSessionKeyAsync read through two RefreshCache instances
 * set up in the constructor: the auth cache is given GetAuthAsync as its refresh function, and the
 * session-key cache gets none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Caching;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using NationalInstruments.SystemLink.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Wrap;

namespace NationalInstruments.SystemLink.Auth
{
    public class UserServicesClient : IUserServicesClient
    {
        /// <summary>
        /// Shared by Serialize and Deserialize: bodies go out camel-cased and response names are
        /// matched in camel case, with case-insensitive matching left off.
        /// </summary>
        private static readonly JsonSerializerOptions _serializerSettings = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        /// <summary>
        /// Each call makes one send plus this many retries. CreateOrgAsync, PutWorkspaceAsync,
        /// session keys and auth use the short count, so up to 7 sends; GetSystemLinkOrgAsync and
        /// ListWorkspacesAsync use the long count, so up to 10.
        /// </summary>
        private const int ShortRetryCount = 6;
        private const int LongRetryCount = 9;

        /// <summary>
        /// Each route is appended to the base URI's string form with no separator, so the base URI
        /// needs a trailing slash for the route to become its path.
        /// </summary>
        private const string AuthRoute = "niauth/v1/auth";
        private const string CreateSessionKeysRoute = "niauth/v1/session-keys";

        private const string CreateOrgRoute = "niuser/v1/orgs";
        private const string GetSystemLinkOrgRoute = "niuser/v1/orgs/SystemLink Server";

        private const string WorkspacesRoute = "niuser/v1/workspaces";

        private const string JsonContentType = "application/json";

        /// <summary>
        /// Passed to the auth cache as its DefaultExpiration; AuthAsync stores its entries without
        /// a policy of its own.
        /// </summary>
        private static readonly TimeSpan _authCacheTime = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Subtracted from a session key's expiry to get its cache expiration, so the cached secret
        /// is dropped five minutes before the server's expiry.
        /// </summary>
        private static readonly TimeSpan _sessionKeyMinValidityTime = TimeSpan.FromMinutes(5);

        // 408: Request Timeout, 499: Client Closed Request, 5xx: Server errors
        private static readonly int[] _httpStatusCodesWorthRetrying = { 408, 429, 499, 500, 502, 503, 504 };

        private readonly Uri? _baseUri;
        private readonly HttpClient _client;
        private readonly ILogger _logger;
        /// <summary>
        /// Keyed by API key, with null stored under the empty string; holds failure AuthResults for
        /// rejected keys as well as successes.
        /// </summary>
        private readonly RefreshCache<AuthResult> _authCache;
        /// <summary>
        /// Keyed by the request's hash code as text; each item keeps its request so
        /// CreateSessionKeyAsync can reject a collision.
        /// </summary>
        private readonly RefreshCache<SessionKeyCacheItem> _sessionKeyCache;

        private readonly TimeSpan _initialWaitDuration = TimeSpan.FromMilliseconds(100);

        public UserServicesClient(Uri? baseUri, HttpClient httpClient, ILogger logger)
        {
            _baseUri = baseUri;

            _client = httpClient;

            _logger = logger;

            // GetAuthAsync doubles as the refresh function, so refreshes use the same retry
            // policy, HTTP client and status mapping as a direct call.
            var authCacheOptions = new RefreshCacheOptions<AuthResult>.Builder()
                .WithDefaultExpiration(_authCacheTime)
                .WithMaxRefreshParallelism(5)//Arbitrary number of threads
                .WithRefreshFunc(GetAuthAsync)
                .WithRefreshInterval(TimeSpan.FromMinutes(1))//Periodic refresh interval
                .WithRefreshLimit(100)//Arbitrary refresh limit
                .Build();
            _authCache = new RefreshCache<AuthResult>(logger, authCacheOptions);
            // NoRefresh carries no refresh function; this client replaces a session key only when
            // CreateSessionKeyAsync posts again after a miss.
            _sessionKeyCache = new RefreshCache<SessionKeyCacheItem>(logger, RefreshCacheOptions<SessionKeyCacheItem>.NoRefresh);
        }

        /// <inheritdoc />
        public async Task<OrgResponse> CreateOrgAsync(string whitelistedApiKey, CreateOrgRequest request)
        {
            var url = _baseUri + CreateOrgRoute;
            var requestUri = new Uri(url);
            HttpResponseMessage postResponse;
            try
            {
                // The request is built inside the delegate because an HttpRequestMessage can be
                // sent only once; each retry gets a fresh message with its own serialized body.
                postResponse = await (GetWaitAndRetryPolicy(ShortRetryCount, requestUri)).ExecuteAsync(async () =>
                {
                    var postRequest = CreateRequest(HttpMethod.Post, requestUri, whitelistedApiKey, request);
                    return await _client.SendAsync(postRequest);
                }).ConfigureAwait(false);
                // This sees only the outcome the policy hands back. A non-retried error status
                // such as 400 or 409 becomes HttpRequestException here, and the catch rewraps it
                // together with exhausted retries.
                postResponse.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new HttpRequestException("Error when creating org", ex);
            }

            var postResponseContentString = await postResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            var orgResponse = Deserialize<JsonOrgResponse>(postResponseContentString);
            return ConvertToOrgResponse(orgResponse);
        }

        /// <summary>
        /// Returns a pre-configured HTTP request message
        /// </summary>
        private HttpRequestMessage CreateRequest(HttpMethod httpMethod, Uri uri, string apiKey, object? jsonBody = null)
        {
            // Sets only the API key header, with no Accept header unlike CreateAuthRequest; a new
            // message is returned on each call.
            var request = new HttpRequestMessage
            {
                Method = httpMethod,
                RequestUri = uri,
                Headers =
                {
                    { "x-ni-api-key", apiKey }
                }
            };
            if (jsonBody != null)
            {
                var jsonString = Serialize(jsonBody);
                request.Content = new StringContent(jsonString, Encoding.UTF8, JsonContentType);
            }
            return request;
        }


        private static OrgResponse ConvertToOrgResponse(JsonOrgResponse json)
        {
            var owner = ConvertToOrgOwnerResponse(json.Owner);
            var workspaces = json.Workspaces.Select(ConvertToWorkspaceDefinition);
            return new OrgResponse(json.Id, json.Name, owner, workspaces);
        }

        private static OrgOwnerResponse ConvertToOrgOwnerResponse(JsonOrgOwnerResponse json)
        {
            return new OrgOwnerResponse(json.Id, json.NiuaId, json.FirstName, json.LastName, json.Email);
        }

        /// <summary>
        /// A new policy pair is built per call so the messages can name this URI and retry count.
        /// The retry policy runs inside the fallback: each handled exception or retryable status is
        /// logged and retried after the next sleep duration. Once the durations are used up, the
        /// last outcome reaches the fallback, whose handler throws HttpRequestException. With the
        /// short count that is 7 sends and 6 sleeps before the throw.
        /// </summary>
        private AsyncPolicyWrap<HttpResponseMessage> GetWaitAndRetryPolicy(int retryCount, Uri requestUri)
        {
            var sleepDurations = GetSleepDurations(retryCount);
            // Matches exactly the retry policy's conditions, so it acts only on outcomes still
            // failing after the last retry.
            var fallbackPolicy = Policy<HttpResponseMessage>.Handle<SocketException>()
                .Or<HttpRequestException>()
                .Or<TaskCanceledException>()
                .Or<TimeoutException>()
                .OrResult(r => _httpStatusCodesWorthRetrying.Contains((int)r.StatusCode))
                .FallbackAsync(
                    fallbackValue: new HttpResponseMessage(),
                    onFallbackAsync: (outcome, context) =>
                    {
                        // Throwing here means the placeholder fallbackValue is never returned; the
                        // caller's catch wraps this exception again with its own message.
                        throw new HttpRequestException($"Failed to invoke Uri {requestUri} after {retryCount} attempts.");
                    });
            // Any other exception, such as InvalidOperationException, passes through both policies
            // unretried and unwrapped.
            var retryPolicy = Policy<HttpResponseMessage>.Handle<SocketException>()
                .Or<HttpRequestException>()
                .Or<TaskCanceledException>()
                .Or<TimeoutException>()
                .OrResult(r => _httpStatusCodesWorthRetrying.Contains((int)r.StatusCode))
                .WaitAndRetryAsync(sleepDurations,
                    onRetry: (outcome, timeSpan, currentRetryCount, context) =>
                    {
                        // Runs before each sleep with currentRetryCount starting at 1, so the
                        // short count logs attempts 1 to 6 of 6.
                        _logger.LogInfo(
                            $"Request attempt {currentRetryCount} of {retryCount} for Uri {requestUri}. {GetLogMessage(outcome)}");
                    });
            // The first policy given is outermost, so the fallback sees only the retry policy's
            // final outcome.
            return Policy.WrapAsync(fallbackPolicy, retryPolicy);
        }

        /// <summary>
        /// Being virtual, a subclass can replace the delays. DecorrelatedJitterBackoffV2 yields
        /// exactly retryCount durations, randomized around a median that starts near the 100 ms
        /// initial wait and grows roughly exponentially.
        /// </summary>
        protected virtual IEnumerable<TimeSpan> GetSleepDurations(int retryCount)
        {
            return Backoff.DecorrelatedJitterBackoffV2(_initialWaitDuration, retryCount);
        }

        private string GetLogMessage(DelegateResult<HttpResponseMessage> outcome)
        {
            // The outcome holds either an exception or a response; a retried status is logged by
            // its enum name, such as ServiceUnavailable.
            return outcome.Exception == null
                ? $"Status code: {outcome.Result.StatusCode.ToString()}"
                : $"Exception: {outcome.Exception.Message}";
        }

        /// <inheritdoc />
        public async Task<OrgResponse> GetSystemLinkOrgAsync(string whitelistedApiKey)
        {
            var url = _baseUri + GetSystemLinkOrgRoute;
            var requestUri = new Uri(url);
            HttpResponseMessage getResponse;
            try
            {
                getResponse = await (GetWaitAndRetryPolicy(LongRetryCount, requestUri)).ExecuteAsync(async () =>
                {
                    var getRequest = CreateRequest(HttpMethod.Get, requestUri, whitelistedApiKey);
                    return await _client.SendAsync(getRequest);
                }).ConfigureAwait(false);
                getResponse.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new HttpRequestException("Error when getting org", ex);
            }

            var getResponseContentString = await getResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            var orgResponse = Deserialize<JsonOrgResponse>(getResponseContentString);
            return ConvertToOrgResponse(orgResponse);
        }

        /// <inheritdoc />
        public async Task<WorkspaceDefinition> PutWorkspaceAsync(string apiKey, WorkspaceDefinition request)
        {
            // The definition's id selects the path and the whole definition is the PUT body; the
            // workspace in the response is what gets returned.
            var url = _baseUri + WorkspacesRoute + "/" + request.Id;

            var requestUri = new Uri(url);
            HttpResponseMessage putResponse;
            try
            {
                putResponse = await (GetWaitAndRetryPolicy(ShortRetryCount, requestUri)).ExecuteAsync(async () =>
                {
                    var putRequest = CreateRequest(HttpMethod.Put, requestUri, apiKey, request);
                    return await _client.SendAsync(putRequest);
                }).ConfigureAwait(false);
                putResponse.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new HttpRequestException("Error when editing workspace", ex);
            }

            var putResponseContentString = await putResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            // WorkspaceDefinition's constructor throws ArgumentNullException if the returned id or
            // name is null or empty.
            var putResponseJson = Deserialize<JsonAuthWorkspace>(putResponseContentString);
            return ConvertToWorkspaceDefinition(putResponseJson);
        }

        private static WorkspaceDefinition ConvertToWorkspaceDefinition(JsonAuthWorkspace json)
        {
            return new WorkspaceDefinition(json.Id, json.Name, json.Enabled, json.Default);
        }

        /// <inheritdoc />
        public async Task<CreateSessionKeyResponse> CreateSessionKeyAsync(string whitelistedApiKey, CreateSessionKeyRequest request)
        {
            // The key is computed even when caching is off, but it is used only when
            // request.Caching is set.
            var key = GetCacheKey(request);
            if (request.Caching)
            {
                var cachedItem = _sessionKeyCache.Get(key);
                // Different requests can share a hash code, so the stored request must be Equal to
                // this one before its response is reused. Otherwise a new key is posted and stored
                // under the same cache key.
                if (cachedItem != null && cachedItem.Request.Equals(request))
                {
                    return cachedItem.Response;
                }
            }

            // Reached on a miss, a mismatch, or with caching off; a failed POST throws before
            // anything is cached.
            var response = await PostSessionKeyAsync(whitelistedApiKey, request).ConfigureAwait(false);
            if (request.Caching)
            {
                // Example: a key expiring at 10:00 is cached until 9:55. If the key is valid for
                // less than five minutes, the computed expiration is already past.
                var cachePolicy = new CacheItemPolicy
                {
                    // Caching the session key until a few minutes before the session key expires
                    AbsoluteExpiration = response.Expiry.Subtract(_sessionKeyMinValidityTime)
                };
                _sessionKeyCache.Set(key, new SessionKeyCacheItem(request, response), cachePolicy);
            }
            return response;
        }

        private string GetCacheKey(CreateSessionKeyRequest request)
        {
            return request.GetHashCode().ToString();
        }

        private async Task<CreateSessionKeyResponse> PostSessionKeyAsync(string whitelistedApiKey, CreateSessionKeyRequest request)
        {
            var url = _baseUri + CreateSessionKeysRoute;
            var requestUri = new Uri(url);
            HttpResponseMessage postResponse;
            try
            {
                postResponse = await (GetWaitAndRetryPolicy(ShortRetryCount, requestUri)).ExecuteAsync(async () =>
                {
                    var postSessionKeyRequest = CreateRequest(HttpMethod.Post, requestUri, whitelistedApiKey, request);
                    return await _client.SendAsync(postSessionKeyRequest);
                }).ConfigureAwait(false);
                postResponse.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new HttpRequestException("Error when creating session key", ex);
            }

            var postResponseContentString = await postResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            var sessionKeyResponse = Deserialize<JsonCreateSessionKeyResponse>(postResponseContentString);
            return ConvertToCreateSessionKeyResponse(sessionKeyResponse);
        }

        private static CreateSessionKeyResponse ConvertToCreateSessionKeyResponse(JsonCreateSessionKeyResponse json)
        {
            return new CreateSessionKeyResponse(json.Secret, json.Expiry);
        }

        /// <inheritdoc />
        public async Task<AuthResult> AuthAsync(string? apiKey)
        {
            // Null becomes the empty string so it can serve as a cache key; that empty key is also
            // what goes into the header.
            apiKey ??= string.Empty;

            // A cached failure counts as a hit, so AuthAsync does not send a rejected key again
            // until its entry expires or is refreshed.
            var result = _authCache.Get(apiKey);
            if (result == null)
            {
                result = await GetAuthAsync(apiKey).ConfigureAwait(false);
                _authCache.Set(apiKey, result);
            }
            // Called on hits and misses alike, after the result is already in hand, under the
            // refresh options built in the constructor.
            _authCache.TriggerRefresh(apiKey);
            return result;
        }

        /// <summary>
        /// Unlike the other calls, this reads the status itself instead of calling
        /// EnsureSuccessStatusCode. 401 is not in the retry list, so it returns after one attempt
        /// and becomes a failure AuthResult, while 200 is parsed into a success. Any other status
        /// that is not retried, such as 403 or 404, throws InvalidOperationException, which is not
        /// wrapped as HttpRequestException.
        /// </summary>
        private async Task<AuthResult> GetAuthAsync(string apiKey)
        {
            var url = _baseUri + AuthRoute;
            var requestUri = new Uri(url);
            HttpResponseMessage response;
            try
            {
                // A retryable status that persists ends in the fallback's HttpRequestException,
                // caught below, and never reaches the switch.
                response = await GetWaitAndRetryPolicy(ShortRetryCount, requestUri).ExecuteAsync(async () =>
                {
                    var request = CreateAuthRequest(requestUri, apiKey);
                    return await _client.SendAsync(request);
                }).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                throw new HttpRequestException("Error when sending authentication request for API key", ex);
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    return AuthResult.CreateFailure("API Key is not valid");
                case HttpStatusCode.OK:
                    var responseContentString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return ConvertToAuthResult(responseContentString);
                default:
                    throw new InvalidOperationException(
                        $"Error when authenticating API key, Status Code: {response.StatusCode}");
            }
        }

        /// <summary>
        /// Uses the same API key header as CreateRequest plus an Accept header;
        /// HttpRequestHeader.Accept.ToString() gives the header name Accept.
        /// </summary>
        private HttpRequestMessage CreateAuthRequest(Uri uri, string apiKey)
        {
            return new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = uri,
                Headers =
                {
                    { "x-ni-api-key", apiKey },
                    { HttpRequestHeader.Accept.ToString(), JsonContentType }
                }
            };
        }

        private static string Serialize(object objectToSerialize)
        {
            return JsonSerializer.Serialize(objectToSerialize, _serializerSettings);
        }

        /// <summary>
        /// Throws JsonException on malformed JSON; the ! only silences the nullable warning and
        /// adds no null check.
        /// </summary>
        private static T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, _serializerSettings)!;
        }

        private static AuthResult ConvertToAuthResult(string json)
        {
            return ConvertToAuthResult(Deserialize<JsonAuthResult>(json));
        }

        /// <summary>
        /// Workspaces, policies and their statements are mapped with deferred Select calls, so
        /// those nested conversions run when the sequences are first enumerated.
        /// </summary>
        private static AuthResult ConvertToAuthResult(JsonAuthResult jsonAuthResult)
        {
            var user = ConvertToAuthUser(jsonAuthResult.User);
            var org = ConvertToAuthOrg(jsonAuthResult.Org);
            var workspaces = ConvertToAuthWorkspaces(jsonAuthResult.Workspaces);
            var policies = ConvertToAuthPolicies(jsonAuthResult.Policies);
            return AuthResult.CreateSuccess(user, org, workspaces, policies);
        }

        private static AuthUser ConvertToAuthUser(JsonAuthUser json)
        {
            return new AuthUser(
                json.Id,
                json.OrgId,
                json.NiuaId,
                json.Login,
                json.FirstName,
                json.LastName,
                json.Email);
        }

        private static AuthOrg ConvertToAuthOrg(JsonAuthOrg json)
        {
            return new AuthOrg(
                json.Id,
                json.Name,
                json.OwnerId);
        }

        private static IEnumerable<AuthWorkspace> ConvertToAuthWorkspaces(IEnumerable<JsonAuthWorkspace> json)
        {
            return json.Select(ConvertToAuthWorkspace);
        }

        private static AuthWorkspace ConvertToAuthWorkspace(JsonAuthWorkspace json)
        {
            return new AuthWorkspace(
                json.Id,
                json.Name,
                json.Enabled,
                json.Default);
        }

        private static IEnumerable<AuthPolicy> ConvertToAuthPolicies(IEnumerable<JsonAuthPolicy> json)
        {
            return json.Select(ConvertToAuthPolicy);
        }

        private static AuthPolicy ConvertToAuthPolicy(JsonAuthPolicy json)
        {
            return new AuthPolicy(ConvertToAuthStatements(json.Statements));
        }

        private static IEnumerable<AuthStatement> ConvertToAuthStatements(IEnumerable<JsonAuthStatement> json)
        {
            return json.Select(ConvertToAuthStatement);
        }

        private static AuthStatement ConvertToAuthStatement(JsonAuthStatement json)
        {
            return new AuthStatement(
                json.Actions,
                json.Resource,
                json.Workspace);
        }

        /// <summary>
        /// A GET with the long retry count. HTTP and retry failures surface as HttpRequestException
        /// with the workspaces message, while JSON or mapping errors propagate unwrapped.
        /// </summary>
        public async Task<Auth.ListWorkspacesResponse> ListWorkspacesAsync(string apiKey)
        {
            var url = _baseUri + WorkspacesRoute;
            var requestUri = new Uri(url);
            HttpResponseMessage responseMessage;
            try
            {
                responseMessage = await (GetWaitAndRetryPolicy(LongRetryCount, requestUri)).ExecuteAsync(async () =>
                {
                    var getRequest = CreateRequest(HttpMethod.Get, requestUri, apiKey);
                    return await _client.SendAsync(getRequest);
                }).ConfigureAwait(false);
                responseMessage.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new HttpRequestException("Error when getting workspaces", ex);
            }

            var responseContentString = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
            var response = Deserialize<JsonListWorkspacesResponse>(responseContentString);
            return ConvertToListWorkspacesResponse(response);

        }

        private Auth.ListWorkspacesResponse ConvertToListWorkspacesResponse(JsonListWorkspacesResponse json)
        {
            return new Auth.ListWorkspacesResponse(json.Workspaces.Select(ConvertToWorkspaceDefinition));
        }

        #region REST Serialization Classes

        /// <summary>
        /// Cache value that pairs the request with its response, so a lookup can confirm the hit
        /// belongs to an equal request.
        /// </summary>
        private class SessionKeyCacheItem
        {
            public SessionKeyCacheItem(CreateSessionKeyRequest request, CreateSessionKeyResponse response)
            {
                Request = request;
                Response = response;
            }

            public CreateSessionKeyRequest Request { get; }
            public CreateSessionKeyResponse Response { get; }
        }

        /// <summary>
        /// The DTOs below mirror the camel-case JSON; a field missing from the response leaves its
        /// property null or default, and the converters pass that on.
        /// </summary>
        private class JsonCreateSessionKeyResponse
        {
            public string? Secret { get; set; }
            /// <summary>
            /// Read from an ISO 8601 string. A trailing Z gives Kind Utc and no offset gives
            /// Unspecified, which the implicit DateTimeOffset conversion for the cache policy
            /// treats as local time.
            /// </summary>
            public DateTime Expiry { get; set; }
        }

        private class JsonAuthResult
        {
            public List<JsonAuthPolicy>? Policies { get; set; }
            public JsonAuthUser? User { get; set; }
            public JsonAuthOrg? Org { get; set; }
            public List<JsonAuthWorkspace>? Workspaces { get; set; }
        }

        private class JsonAuthPolicy
        {
            public IEnumerable<JsonAuthStatement>? Statements { get; set; }
        }

        private class JsonAuthStatement
        {
            public IEnumerable<string>? Actions { get; set; }
            public IEnumerable<string>? Resource { get; set; }
            public string? Workspace { get; set; }
        }

        private class JsonAuthUser
        {
            public string? Id { get; set; }
            public string? OrgId { get; set; }
            public string? NiuaId { get; set; }
            public string? Login { get; set; }
            public string? FirstName { get; set; }
            public string? LastName { get; set; }
            public string? Email { get; set; }
        }

        private class JsonAuthOrg
        {
            public string? Id { get; set; }
            public string? Name { get; set; }
            public string? OwnerId { get; set; }
        }

        private class JsonAuthWorkspace
        {
            public string? Id { get; set; }
            public string? Name { get; set; }
            public bool Enabled { get; set; }
            public bool Default { get; set; }

        }
        private class JsonOrgResponse
        {
            public string? Id { get; set; }
            public string? Name { get; set; }
            public JsonOrgOwnerResponse? Owner { get; set; }
            public IEnumerable<JsonAuthWorkspace>? Workspaces { get; set; }
        }

        private class JsonOrgOwnerResponse
        {
            public string? Id { get; set; }
            public string? NiuaId { get; set; }
            public string? FirstName { get; set; }
            public string? LastName { get; set; }
            public string? Email { get; set; }
        }

        private class JsonListWorkspacesResponse
        {
            public int TotalCount { get; set; }
            public IEnumerable<JsonAuthWorkspace>? Workspaces { get; set; }
        }

        #endregion
    }
}
