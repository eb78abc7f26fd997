/*
 * Drives RefreshCache<string> through its options builder and checks its background refresh.
 * Triggered keys get new values from the refresh function on a timer, and a refresh limit caps how
 * many queued keys one pass takes. Failures and metrics go to the logger, Dispose stops the loop,
 * and Set expires entries by the default expiration or by a given policy. Timing is observed by
 * polling with WaitFor, except where a test must show that nothing happens.
 */
using NationalInstruments.SystemLink.Auth;
using Xunit;

namespace Security.Tests
{
    public class RefreshCacheTests
    {
        /// <summary>
        /// Polls every 20 ms for about 10 seconds, then asserts once more, so a timeout fails the
        /// test instead of passing quietly.
        /// </summary>
        private static async Task WaitFor(Func<bool> condition)
        {
            for (var waited = 0; !condition() && waited < 10000; waited += 20)
            {
                await Task.Delay(20);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// A short interval keeps passes frequent, and the one-minute expiration keeps entries from
        /// expiring during a test.
        /// </summary>
        private static RefreshCacheOptions<string>.Builder Options(Func<string, Task<string>> refresh, int intervalMilliseconds = 20) =>
            new RefreshCacheOptions<string>.Builder()
                .WithRefreshFunc(refresh)
                .WithRefreshInterval(TimeSpan.FromMilliseconds(intervalMilliseconds))
                .WithDefaultExpiration(TimeSpan.FromMinutes(1));

        [Fact]
        public async Task TriggeredKey_IsRefreshedInTheBackground_WithMetrics()
        {
            var logger = new TestLogger();
            using var cache = new RefreshCache<string>(logger, Options(key => Task.FromResult(key + "-fresh")).Build());

            cache.Set("k", "old");
            Assert.Equal("old", cache.Get("k"));
            cache.TriggerRefresh("k");

            await WaitFor(() => cache.Get("k") == "k-fresh");
            // A count of 1 reports the single key refreshed in that pass; the Time metric's value
            // varies, so only its prefix is checked.
            await WaitFor(() => logger.Lines.Contains("metric AuthCacheUpdater-Count 1"));
            Assert.Contains(logger.Lines, l => l.StartsWith("metric AuthCacheUpdater-Time "));
        }

        [Fact]
        public async Task RefreshLimit_CapsQueuedKeys_AndErrorsAreLogged()
        {
            var logger = new TestLogger();
            // The longer interval keeps a pass from running between the three triggers.
            using var cache = new RefreshCache<string>(logger,
                Options(key => key == "bad" ? throw new InvalidOperationException("refresh failed") : Task.FromResult("fresh"), 200)
                    .WithRefreshLimit(2).Build());
            cache.Set("a", "old");
            cache.Set("c", "old");

            cache.TriggerRefresh("a");
            cache.TriggerRefresh("bad");
            cache.TriggerRefresh("c");

            await WaitFor(() => logger.Lines.Any(l => l.StartsWith("metric AuthCacheUpdater-Count")));
            // With a limit of 2, the pass takes a and bad in trigger order. The thrown error is
            // logged, a is refreshed, c keeps its old value, and one count line reports 2.
            Assert.Equal("metric AuthCacheUpdater-Count 2", logger.Lines.Single(l => l.StartsWith("metric AuthCacheUpdater-Count")));
            Assert.Equal("fresh", cache.Get("a"));
            Assert.Equal("old", cache.Get("c"));
            Assert.Contains(logger.Lines, l => l.StartsWith("error ") && l.Contains("refresh failed"));
        }

        [Fact]
        public async Task Dispose_StopsTheRefreshLoop()
        {
            var calls = 0;
            var cache = new RefreshCache<string>(new TestLogger(), Options(key => Task.FromResult("fresh " + Interlocked.Increment(ref calls))).Build());
            cache.Dispose();
            await Task.Delay(200);

            // The refresh function's counter stays 0 after the post-Dispose trigger, so no refresh
            // runs once the cache is disposed.
            cache.TriggerRefresh("k");
            await Task.Delay(200);
            Assert.Equal(0, calls);
        }

        [Fact]
        public async Task Set_UsesTheDefaultExpiration_UnlessAPolicyIsGiven()
        {
            using var cache = new RefreshCache<string>(new TestLogger(), new RefreshCacheOptions<string>.Builder()
                .WithDefaultExpiration(TimeSpan.FromMilliseconds(50)).Build());

            cache.Set("short", "v");
            // The 50 ms default applies only to short; the explicit one-minute policy replaces it
            // for long.
            cache.Set("long", "v", new System.Runtime.Caching.CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.UtcNow.AddMinutes(1) });

            await WaitFor(() => cache.Get("short") == null);
            Assert.Equal("v", cache.Get("long"));
        }
    }
}
