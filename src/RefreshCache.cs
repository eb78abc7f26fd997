/*
 * Caches values of type T in a MemoryCache with its own name and, when a refresh function is
 * configured, runs a background loop that reloads the keys queued by TriggerRefresh.
 * TriggerRefresh adds keys to a concurrent set capped by RefreshLimit. Every RefreshInterval the
 * loop calls RefreshFunc for each queued key, with at most MaxRefreshParallelism calls in flight,
 * and writes the results back through Set. Dispose sets the flag that stops the loop and disposes
 * the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.SystemLink.Logging;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// Similar to to what MemoryCache does, which caches the response from calling a function
    /// based on input. But also keeps track of what keys where requested and calls the function to
    /// get it's most up to date value.
    /// </summary>
    public class RefreshCache<T> : IDisposable where T : class
    {
        /// <summary>
        /// Keys waiting for a refresh. Only the keys matter, so the dictionary works as a
        /// concurrent set and repeated triggers for one key collapse into one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _refreshKeys;
        private readonly MemoryCache _cache;
        private readonly ILogger _logger;
        private readonly RefreshCacheOptions<T> _options;

        /// <summary>
        /// Set by Dispose and read by the refresh loop as its stop condition.
        /// </summary>
        private bool _disposedValue;

        public RefreshCache(ILogger logger, RefreshCacheOptions<T> options)
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _options = options ?? throw new System.ArgumentNullException(nameof(options));
            // A new GUID name gives each instance its own MemoryCache.
            _cache = new MemoryCache(System.Guid.NewGuid().ToString());
            _refreshKeys = new ConcurrentDictionary<string, bool>();
            // Without RefreshFunc no thread starts, so queued keys are never reloaded and the
            // cache only holds values passed to Set.
            if (options.RefreshFunc != null)
            {
                StartRefreshThread();
            }
        }

        public T Get(string key)
        {
            // Gives null for a missing or expired key, and the as cast also gives null if the
            // stored value is not a T.
            return this._cache.GetCacheItem(key)?.Value as T;
        }

        public void Set(string key, T value, CacheItemPolicy cacheItemPolicy = null)
        {
            // A caller's policy wins; otherwise DefaultExpiration sets an absolute expiry from
            // now, so with 5 minutes an item set now expires five minutes later.
            if (cacheItemPolicy == null)
            {
                if (_options.DefaultExpiration.HasValue)
                {
                    cacheItemPolicy = new CacheItemPolicy
                    {
                        AbsoluteExpiration = System.DateTimeOffset.UtcNow.Add(_options.DefaultExpiration.Value)
                    };
                }
            }
            _cache.Set(key, value, cacheItemPolicy);
        }

        public void TriggerRefresh(string key)
        {
            // Once RefreshLimit keys are queued, new keys are dropped until refreshes remove some;
            // adding a key that is already queued has no effect.
            if (_refreshKeys.Count < _options.RefreshLimit)
            {
                _refreshKeys.TryAdd(key, true);
            }
        }

        private void StartRefreshThread()
        {
            // A background thread does not keep the process alive; the loop ends after Dispose.
            var thread = new Thread(StartRefreshKeys)
            {
                IsBackground = true
            };
            thread.Start();
        }

        private async void StartRefreshKeys()
        {
            // Exceptions are logged and the loop keeps running, so one failed pass does not stop
            // later refreshes.
            while (!_disposedValue)
            {
                try
                {
                    if (_refreshKeys.Count > 0)
                    {
                        await RefreshKeys().ConfigureAwait(false);
                    }
                    await Task.Delay(_options.RefreshInterval).ConfigureAwait(false);
                }
                catch (System.Exception ex)
                {
                    _logger.LogError(ex.ToString());
                }
            }
        }

        private async Task RefreshKeys()
        {
            // The count is captured first because keys are removed from the set as they are
            // refreshed.
            var refreshCount = _refreshKeys.Count;
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            await RefreshAllKeys().ConfigureAwait(false);
            stopWatch.Stop();
            _logger.LogMetric("AuthCacheUpdater-Time", stopWatch.ElapsedMilliseconds);
            _logger.LogMetric("AuthCacheUpdater-Count", refreshCount);
        }

        private async Task RefreshAllKeys()
        {
            // The semaphore caps concurrent RefreshKeyAsync calls, so with a limit of 4 a 10-key
            // pass runs at most 4 at a time.
            using (var throttler = new SemaphoreSlim(_options.MaxRefreshParallelism))
            {
                await Task.WhenAll(_refreshKeys.Select(async item =>
                {
                    await throttler.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        await RefreshKeyAsync(item.Key).ConfigureAwait(false);
                    }
                    finally
                    {
                        throttler.Release();
                    }
                })).ConfigureAwait(false);
            }
        }

        private async Task RefreshKeyAsync(string key)
        {
            try
            {
                // Removing the key before calling RefreshFunc means a trigger that arrives during
                // the refresh queues the key again for the next pass.
                if (_refreshKeys.TryRemove(key, out _))
                {
                    var item = await _options.RefreshFunc(key).ConfigureAwait(false);
                    Set(key, item);
                    // The delay runs while the semaphore slot is still held, so calls in each slot
                    // are spaced by CallDelay.
                    await Task.Delay(_options.CallDelay).ConfigureAwait(false);
                }
            }
            catch (System.Exception ex)
            {
                // On failure the old cached value stays, and the key is already dequeued, so it is
                // only retried if triggered again.
                _logger.LogError(ex.ToString());
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _cache?.Dispose();
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }
    }
}
