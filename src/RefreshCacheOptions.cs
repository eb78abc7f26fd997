/*
 * Immutable settings for a refreshing cache of reference-type values, created only through the
 * nested Builder because the constructor is private. The builder starts from fixed defaults and
 * lets callers override every setting except the call delay. Build copies the builder's current
 * values into a new options object, and NoRefresh is what an unchanged builder produces.
 */
using System;
using System.Threading.Tasks;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// Options for cache with refresh
    /// </summary>
    public class RefreshCacheOptions<T>
    where T : class
    {
        private RefreshCacheOptions(int maxRefreshParallelism, int refreshLimit, TimeSpan refreshInterval, TimeSpan callDelay,
            Func<string, Task<T>> refreshFunc, TimeSpan? defaultExpiration)
        {
            MaxRefreshParallelism = maxRefreshParallelism;
            RefreshLimit = refreshLimit;
            RefreshInterval = refreshInterval;
            CallDelay = callDelay;
            RefreshFunc = refreshFunc;
            DefaultExpiration = defaultExpiration;
        }

        public int MaxRefreshParallelism { get; }
        public int RefreshLimit { get; }
        public TimeSpan RefreshInterval { get; }
        public TimeSpan CallDelay { get; }
        public Func<string, Task<T>> RefreshFunc { get; }
        /// <summary>
        /// Null unless WithDefaultExpiration was called on the builder.
        /// </summary>
        public TimeSpan? DefaultExpiration { get; }

        /// <summary>
        /// Convenience options for a cache that doesn't do any refreshes
        /// </summary>
        public static readonly RefreshCacheOptions<T> NoRefresh =
            new Builder().Build();

        public class Builder
        {
            private Func<string, Task<T>>? _refreshFunc;
            private TimeSpan? _defaultExpiration;

            /// <summary>
            /// Defaults are 5 parallel refreshes, a limit of 100, and a 60 s interval. The 100 ms
            /// call delay has no With method, so every instance carries it.
            /// </summary>
            private int _maxRefreshParallelism = 5;
            private int _refreshLimit = 100;
            private TimeSpan _refreshInterval = TimeSpan.FromSeconds(60);
            private TimeSpan _callDelay = TimeSpan.FromMilliseconds(100);

            public Builder WithMaxRefreshParallelism(int maxRefreshParallelism)
            {
                _maxRefreshParallelism = maxRefreshParallelism;
                return this;
            }

            public Builder WithRefreshLimit(int refreshLimit)
            {
                _refreshLimit = refreshLimit;
                return this;
            }

            public Builder WithRefreshInterval(TimeSpan refreshInterval)
            {
                _refreshInterval = refreshInterval;
                return this;
            }

            public Builder WithRefreshFunc(Func<string, Task<T>> refreshFunc)
            {
                _refreshFunc = refreshFunc;
                return this;
            }

            public Builder WithDefaultExpiration(TimeSpan defaultExpiration)
            {
                _defaultExpiration = defaultExpiration;
                return this;
            }

            /// <summary>
            /// The refresh function is passed with !, so options built without WithRefreshFunc hold
            /// a null RefreshFunc; this includes NoRefresh, of which there is one per closed type
            /// T. A builder can be reused, and each Build snapshots its fields at that moment.
            /// </summary>
            public RefreshCacheOptions<T> Build()
            {
                return new RefreshCacheOptions<T>(_maxRefreshParallelism, _refreshLimit, _refreshInterval, _callDelay,
                    _refreshFunc!, _defaultExpiration);
            }
        }
    }
}
