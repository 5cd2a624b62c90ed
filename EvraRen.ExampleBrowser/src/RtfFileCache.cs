/*
 * Maps remote notes paths to their text for the object's lifetime. AddToCache throws on a
 * duplicate key and Get throws on a missing one, so callers check Contains first.
 */
using System.Collections.Generic;

namespace EvraRen.ExampleBrowser
{
    internal class RtfFileCache
    {
        private readonly Dictionary<string, string> _cache = new Dictionary<string, string>();

        internal void AddToCache(string rtfFilePath, string rtfText)
        {
            _cache.Add(rtfFilePath, rtfText);
        }

        internal string Get(string rtfFilePath)
        {
            return _cache[rtfFilePath];
        }

        internal bool Contains(string rtfFilePath)
        {
            return _cache.ContainsKey(rtfFilePath);
        }
    }
}
