using Obrotro.StoreFront.Model.WindowsServices.Common;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore
{
    /// <summary>
    /// LocalCluster model class
    /// This is auto generated from the respective config file defintion 'LocalCluster.Config.xml'
    /// 
    /// You may make updates to this class, however any changes will be overwritten 
    /// whenever the class is generated from the config definition file.
    /// 
    /// </summary>
    public class LocalCluster : IConfigObject
    {
        /// <summary>
        /// Both members start as new objects and are deep cloned, so a LocalCluster never shares
        /// them with its copy.
        /// </summary>
        public Replication ClusterNotfication  { get; set; }
		public ReplicatedDataStore SynchronisationStateData  { get; set; }

        /// <summary>
        /// Initialise an instance of the LocalCluster class.
        /// </summary>
        public LocalCluster()
        {
            ClusterNotfication = new Replication();
            SynchronisationStateData = new ReplicatedDataStore();
        }

        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public LocalCluster Clone()
        {
            // Deep copy: changing the clone's replication settings leaves this instance unchanged.
            return new LocalCluster()
            {
            	ClusterNotfication = this.ClusterNotfication.Clone(),                                        
            	SynchronisationStateData = this.SynchronisationStateData.Clone()                                        
            };
        }
    }    
}
