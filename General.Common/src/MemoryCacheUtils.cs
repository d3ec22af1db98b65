/*
 * Wraps the process-wide default MemoryCache with a get-or-create helper that calls a provider on
 * a miss and stores non-null results with an absolute expiry, plus removal by key.
 */
using System;
using System.Runtime.Caching;

namespace General.Common
{
    public static class MemoryCacheUtils
    {
        private static readonly MemoryCache Cache = MemoryCache.Default;

        public static T Get<T>(string key, int expirationInSeconds, Func<T> objectProvider)
        {
            object obj = Cache[key];
            if (obj == null)
            {
                obj = objectProvider();
                // A null result is not cached, so the provider runs again on every later call for
                // that key.
                if (obj != null)
                {
                    Cache.Add(key, obj, DateTime.Now.AddSeconds(expirationInSeconds));
                }
            }
            // A cached value of another type makes this cast throw InvalidCastException.
            return (T)obj;
        }

        public static void Remove(string key)
        {
            Cache.Remove(key);
        }

        public static T Remove<T>(string key)
        {
            return (T) Cache.Remove(key);
        }
    }
}
