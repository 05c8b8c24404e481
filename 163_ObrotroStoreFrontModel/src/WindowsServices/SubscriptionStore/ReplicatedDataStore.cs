/*
 * Describes a named data store at a location, with a flush interval and its own replication
 * settings. Clone copies the scalar values and gets Replication from that object's own Clone().
 */
using Obrotro.StoreFront.Model.WindowsServices.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;

namespace Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore
{
    public class ReplicatedDataStore : IConfigObject
    {
        public string Location  { get ; set ; }

        public string Name  { get ; set ; }

        public TimeSpan Flush    { get ; set ; }

        public Replication Replication  { get; set; }

        /// <summary>
        /// Initialise an instance of the DataStore class.
        /// </summary>
        public ReplicatedDataStore()
        {
            // Defaults to flushing every 15 minutes. A new Replication is created so that Clone
            // and ToString find one even when nothing else sets it.
            Flush = TimeSpan.FromMinutes ( 15 );
            Replication = new Replication();
        }

        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public ReplicatedDataStore Clone()
        {
            return new ReplicatedDataStore()
            {
            	Flush = Flush,                                        
            	Location = Location,
                Name = Name,
            	Replication = Replication.Clone()                                        
            };
        }

        public override string ToString()
        {
            // Reads Replication.Endpoint.Uri without null checks, so Replication, its Endpoint and
            // that Uri must all be set. For example, Name "A" and Location "B" give
            // "Name:A,Location:B,EP:" followed by the absolute URI.
            return string.Format( "Name:{0},Location:{1},EP:{2}", Name, Location, Replication.Endpoint.Uri.AbsoluteUri );
        }
    }
}
