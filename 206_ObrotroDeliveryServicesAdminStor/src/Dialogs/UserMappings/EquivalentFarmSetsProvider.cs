/*
 * Turns a list of assigned controllers into EquivalentFarmSet objects, using the aggregation
 * settings fixed at construction. GetFarmSets picks one of two builders. If aggregated controllers
 * are identical or load balanced, they are merged into one shared set; otherwise each controller
 * gets a set of its own. Unaggregated controllers always get a separate load-balanced set with no
 * group name. Sets are named EFS_0, EFS_1 and so on in the order they are created, and the counter
 * restarts on each call.
 */
using System;
using System.Collections.Generic;
using Obrotro.StoreFront.Model.Store;


namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings
{
    public class EquivalentFarmSetsProvider
    {
        public EquivalentFarmSetsProvider(bool loadBalanceAggregatedControllers, bool aggregatedControllersAreIdentical, string aggregationGroupName)
        {
            // Aggregated sets carry this group name, so a null or empty name is refused up front.
            if (string.IsNullOrEmpty(aggregationGroupName))
            {
                throw new ArgumentOutOfRangeException("aggregationGroupName");
            }

            LoadBalanceAggregatedControllers = loadBalanceAggregatedControllers;
            AggregatedControllersAreIdentical = aggregatedControllersAreIdentical;
            AggregationGroupName = aggregationGroupName;
        }

        private string AggregationGroupName { get; set; }
        private bool LoadBalanceAggregatedControllers { get; set; }
        private bool AggregatedControllersAreIdentical { get; set; }

        public List<EquivalentFarmSet> GetFarmSets(IList<string> assignedControllers, IList<string> aggregatedControllers)
        {
            if (assignedControllers == null)
            {
                throw new ArgumentNullException("assignedControllers");
            }

            if (aggregatedControllers == null)
            {
                throw new ArgumentNullException("aggregatedControllers");
            }

            // An empty assignment yields an empty list, not null.
            if (assignedControllers.Count == 0)
            {
                // nothing to do.
                return new List<EquivalentFarmSet>();
            }

            // If we are aggregating all the controllers in the list together as a one group(either load balancing or not)
            // collapse the entire list into a single EquivalentFarmSet
            if (AggregatedControllersAreIdentical || LoadBalanceAggregatedControllers)
            {
                return GetSingleAggregatedEfsList(assignedControllers, aggregatedControllers);
            }
            else
            {
                return GetIndividualEfsList(assignedControllers, aggregatedControllers);
            }

        }

        /// <summary>
        /// Example with A, B, C and D assigned and B, D aggregated: A gets EFS_0, B creates the
        /// shared EFS_1, C gets EFS_2 and D joins EFS_1, giving EFS_0[A], EFS_1[B,D], EFS_2[C].
        /// </summary>
        private List<EquivalentFarmSet> GetSingleAggregatedEfsList(IEnumerable<string> assignedControllers, IList<string> aggregatedControllers)
        {
            var list = new List<EquivalentFarmSet>();
            EquivalentFarmSet aggregatedEfs = null;
            int efsCounter = 0;
            foreach (var controller in assignedControllers)
            {
                // Assign unaggregated controllers to their own unique EFS
                if (!aggregatedControllers.Contains(controller))
                {
                    // Unaggregated sets have no group name, are load balanced and are not marked
                    // identical, whatever the provider's settings are.
                    var efs = new EquivalentFarmSet
                        {
                              Name = string.Format("EFS_{0}", efsCounter++),
                              AggregationGroupName = string.Empty,
                              LoadBalanceMode = LoadBalanceMode.LoadBalanced,
                              FarmsAreIdentical = false
                        };

                        efs.PrimaryFarms.Add(controller);
                        list.Add(efs);
                    continue;
                }
                
                // Assign aggregated controllers to a shared EFS
                if (aggregatedEfs == null)
                {
                        // The shared set is created at the first aggregated controller, so it
                        // takes that position and the next counter value, and it never appears if
                        // no assigned controller is aggregated; it uses Failover only when
                        // controllers are identical but not load balanced.
                        aggregatedEfs = new EquivalentFarmSet
                        {
                            Name = string.Format("EFS_{0}", efsCounter++),
                            AggregationGroupName = AggregationGroupName,
                            LoadBalanceMode = LoadBalanceAggregatedControllers ? LoadBalanceMode.LoadBalanced : LoadBalanceMode.Failover,
                            FarmsAreIdentical = AggregatedControllersAreIdentical
                        };

                        list.Add(aggregatedEfs);
                    }

                // Every later aggregated controller, including a repeated name, is appended to the
                // same shared set.
                aggregatedEfs.PrimaryFarms.Add(controller);
            }

            return list;
        }

        /// <summary>
        /// Reached only when both flags are false, so aggregated sets here get Failover and
        /// FarmsAreIdentical false but keep the group name; every controller gets its own set, in
        /// input order.
        /// </summary>
        private List<EquivalentFarmSet> GetIndividualEfsList(IEnumerable<string> assignedControllers, IList<string> aggregatedControllers)
        {
            var list = new List<EquivalentFarmSet>();
            int efsCounter = 0;
            foreach (var controller in assignedControllers)
            {
                EquivalentFarmSet efs;
                if (aggregatedControllers.Contains(controller))
                {
                    efs = new EquivalentFarmSet
                    {
                        Name = string.Format("EFS_{0}", efsCounter++),
                        AggregationGroupName = AggregationGroupName,
                        LoadBalanceMode = LoadBalanceAggregatedControllers ? LoadBalanceMode.LoadBalanced : LoadBalanceMode.Failover,
                        FarmsAreIdentical = AggregatedControllersAreIdentical
                    };
                }
                else
                {
                    efs = new EquivalentFarmSet
                    {
                        Name = string.Format("EFS_{0}", efsCounter++),
                        AggregationGroupName = string.Empty,
                        LoadBalanceMode = LoadBalanceMode.LoadBalanced,
                        FarmsAreIdentical = false
                    };
                }

                // One controller per set: with A and B assigned, this gives EFS_0[A] and EFS_1[B].
                efs.PrimaryFarms.Add(controller);
                list.Add(efs);
            }

            return list;
        }
    }
}
