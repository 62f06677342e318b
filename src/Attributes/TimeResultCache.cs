/*
 * Keeps timing statistics for each action in a private MemoryCache: each sample updates the
 * minimum, maximum, running average, count and latest time for its key. AddTimeResult reads,
 * removes and re-adds the entry under a lock. Each entry expires one minute after its last sample,
 * so an action idle for longer starts again from a single sample. GetAll copies whatever entries
 * remain into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Runtime.Caching;
namespace EVVEVAN.Common.Web.Mvc.Attributes
{
    public class TimeResultCache
    {
        /// <summary>
        /// Static, so one cache serves every caller in the process; it is also the lock object.
        /// </summary>
        private static readonly ObjectCache Cache = new MemoryCache("TimeResultMemoryCache");

        /// <summary>
        /// Any exception inside is caught and ignored, so a failed update drops its sample without
        /// notice.
        /// </summary>
        public static void AddTimeResult(double totalMilliseconds, string controllerName, string actionName)
        {
            // One sample at a time, as the read, remove and add below must not interleave.
            lock (Cache)
            try
            {
                // The key joins the two names with no separator, e.g. "home" and "index" give
                // "homeindex".
                string key = controllerName + actionName;
                TimeResultCacheDto result = (TimeResultCacheDto)Cache[key];
                if (result != null)
                {
                    // Removed first because ObjectCache.Add leaves an existing entry in place and
                    // returns false.
                    Cache.Remove(key);
                    
                    // Recovers the sum from the average and the count: an average of 10 over 3
                    // samples gives 30, and adding a 20 ms sample gives 50 / 4 = 12.5.
                    var currentMs = result.AverageMilliseconds * result.Occurrences;
                    int newCount = result.Occurrences + 1;
                    var newMs = (currentMs + totalMilliseconds)/newCount;

                    TimeResultCacheDto newresult = new TimeResultCacheDto
                                                       {
                                                           MaxTotalMilliseconds =
                                                               totalMilliseconds >
                                                               result.MaxTotalMilliseconds
                                                                   ? totalMilliseconds
                                                                   : result.MaxTotalMilliseconds,
                                                           MinTotalMilliseconds =
                                                               totalMilliseconds <
                                                               result.MinTotalMilliseconds
                                                                   ? totalMilliseconds
                                                                   : result.MinTotalMilliseconds,
                                                           AverageMilliseconds = newMs,
                                                           LatestDateTime = DateTime.Now,
                                                           LatestFormatedDateTime =
                                                               DateTime.Now.ToString("HH:mm dd. MMM. yyyy"),
                                                           ActionName = actionName,
                                                           Occurrences = newCount,
                                                           ControllerName = controllerName
                                                       };

                    // Absolute expiry one minute from now; each new sample restarts that minute
                    // because the entry is added again.
                    Cache.Add(key, newresult, DateTime.Now.AddMinutes(1));
                }
                else
                {
                    // First sample for the key: minimum, maximum and average all equal it.
                    TimeResultCacheDto newresult = new TimeResultCacheDto
                                                       {
                                                           MaxTotalMilliseconds = totalMilliseconds,
                                                           MinTotalMilliseconds = totalMilliseconds,
                                                           AverageMilliseconds = totalMilliseconds,
                                                           LatestDateTime = DateTime.Now,
                                                           LatestFormatedDateTime = DateTime.Now.ToString("HH:mm dd. MMM. yyyy"),
                                                           ActionName = actionName,
                                                           Occurrences = 1,
                                                           ControllerName = controllerName
                                                       };
                    Cache.Add(key, newresult, DateTime.Now.AddMinutes(1));

                    
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Snapshot of one action's statistics; each sample replaces the instance rather than
        /// changing it.
        /// </summary>
        public class TimeResultCacheDto
        {
            public double MaxTotalMilliseconds { get; set; }
            public double MinTotalMilliseconds { get; set; }
            public double AverageMilliseconds { get; set; }
            public DateTime LatestDateTime { get; set; }
            public string LatestFormatedDateTime { get; set; }
            public string ControllerName { get; set; }
            public string ActionName { get; set; }
            public int Occurrences { get; set; }
        }

        /// <summary>
        /// Returns an empty list when the cache is empty, and null if enumerating or casting
        /// throws.
        /// </summary>
        public static List<TimeResultCacheDto> GetAll()
        {
            try
            {
                var results = new List<TimeResultCacheDto>();
                // ToList copies the entries, so expiries after this point don't change the
                // returned list.
                List<KeyValuePair<string, object>> cache = Cache.ToList();
                if (cache.Any())
                {
                    results.AddRange(cache.Select(valuePair => (TimeResultCacheDto)valuePair.Value));
                }
                return results;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
