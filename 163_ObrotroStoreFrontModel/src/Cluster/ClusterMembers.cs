/*
 * An ordered list of cluster members whose Clone deep-copies each member, keeping the order.
 */
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Cluster
{
    public class ClusterMembers : List<ClusterMember>, IConfigObject
    {
        public ClusterMembers Clone() 
        {
            var clonedCluster = new ClusterMembers();
            this.ForEach( member => clonedCluster.Add(member.Clone()));
            return clonedCluster;
        }
    }
}
