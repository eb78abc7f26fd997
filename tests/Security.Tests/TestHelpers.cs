/*
 * Gives the client tests three helpers. FakeServer is an in-process HTTP handler that records each
 * request and answers through a settable function. TestLogger keeps log lines in a queue, each
 * with a level prefix. NoWaitClient is a client subclass wired to that handler. The recorded
 * requests and lines sit in concurrent queues that tests read after the calls.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using NationalInstruments.SystemLink.Auth;
using NationalInstruments.SystemLink.Logging;

namespace Security.Tests
{
    /// <summary>What the client sent: method, path, the API key header and the JSON body.</summary>
    public record SentRequest(string Method, string Path, string ApiKey, string Body);

    /// <summary>Answers every request through <see cref="Answer"/> and records what was sent.</summary>
    public class FakeServer : HttpMessageHandler
    {
        public Func<SentRequest, HttpResponseMessage> Answer { get; set; }
        public ConcurrentQueue<SentRequest> Sent { get; } = new();

        public static HttpResponseMessage Reply(HttpStatusCode status, object body = null) =>
            new(status) { Content = body == null ? null : JsonContent.Create(body) };

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            var sent = new SentRequest(request.Method.Method, request.RequestUri.AbsolutePath,
                request.Headers.GetValues("x-ni-api-key").Single(), body);
            Sent.Enqueue(sent);
            // Answer runs after the request is queued, so an answer function reading Sent.Count
            // sees 1 on the first request.
            return Answer(sent);
        }
    }

    public class TestLogger : ILogger
    {
        public ConcurrentQueue<string> Lines { get; } = new();
        public void LogInfo(string message) => Lines.Enqueue("info " + message);
        public void LogError(string message) => Lines.Enqueue("error " + message);
        public void LogMetric(string name, long value) => Lines.Enqueue($"metric {name} {value}");
    }

    /// <summary>The client as a caller makes it, but with no waits between retries.</summary>
    public class NoWaitClient : UserServicesClient
    {
        public NoWaitClient(FakeServer server, ILogger logger = null)
            : base(new Uri("http://localhost/"), new HttpClient(server), logger ?? new TestLogger())
        {
        }

        /// <summary>
        /// One zero-length wait per retry keeps the retry tests fast; only the waits are replaced
        /// here.
        /// </summary>
        protected override IEnumerable<TimeSpan> GetSleepDurations(int retryCount) =>
            Enumerable.Repeat(TimeSpan.Zero, retryCount);
    }
}
