/*
 * Holds the replication settings for a Windows service: an on/off flag, a start delay, a sync
 * period, a chunk size, an endpoint and a resolver. The constructor fills the timing and size
 * fields from the static defaults. Clone deep-copies the nested endpoint and resolver.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// Defines replication configuration
    /// </summary>
    public class Replication : IConfigObject
    {
        /// <summary>
        /// The defaults are parsed from hh:mm:ss text. Replication waits one second before
        /// starting, syncs every thirty minutes and uses a chunk size of 100.
        /// </summary>
        public static readonly TimeSpan DefaultDelayStart = TimeSpan.Parse("00:00:01");
        public static readonly TimeSpan DefaultPeriodicSync = TimeSpan.Parse("00:30:00");
        public static readonly int DefaultChunkSize = 100; 

        public bool Replicate { get; set; }

        public TimeSpan DelayStart { get; set; }

        public TimeSpan PeriodicSync { get; set; }

        public Endpoint Endpoint { get; set; }

        public Resolver Resolver { get; set; }

        public int ChunkSize { get; set; }

        public Replication()
        {
            Endpoint = new Endpoint();
            Resolver = new Resolver();

            DelayStart = DefaultDelayStart;
            PeriodicSync = DefaultPeriodicSync;
            ChunkSize = DefaultChunkSize;
        }

        public Replication Clone()
        {
            var c = new Replication
            {
                Replicate = Replicate, 
                DelayStart = DelayStart, 
                PeriodicSync = PeriodicSync, 
                Endpoint = Endpoint.Clone(), 
                Resolver = Resolver.Clone(), 
                ChunkSize = ChunkSize 
            };

            return c;
        }

        public override string ToString()
        {
            // This reads Endpoint.Uri.AbsoluteUri, so both Endpoint and its Uri must be set first.
            // PeriodicSync and ChunkSize are left out of the text.
            return string.Format("Enabled:{0},Delay:{1},EP:{2}", 
                                    Replicate, 
                                    DelayStart, 
                                    Endpoint.Uri.AbsoluteUri);
        }
    }
}
