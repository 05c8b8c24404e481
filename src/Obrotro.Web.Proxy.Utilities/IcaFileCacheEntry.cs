using System;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// A launch file kept in the session's store proxy state until the client fetches it once.
    /// </summary>
    [Serializable]
    public class IcaFileCacheEntry
    {
        public DateTime CacheInsertionTime { get; set; }

        public byte[] IcaFileBytes { get; set; }
    }
}
