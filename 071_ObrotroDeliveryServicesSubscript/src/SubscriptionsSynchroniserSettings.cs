/*
 * Turns configuration collections into runtime settings: the second constructor builds one
 * Schedule per schedule element, deciding whether interval repeating is allowed, and one Cluster
 * per remote cluster element. The other properties are not set by either constructor.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    public class SubscriptionsSynchroniserSettings
    {
        public List<Schedule> RunSchedule { get; set; }
        public List<Cluster> Clusters { get; set; }
        public string ServiceName { get; set; }
        public PersistentDictionarySettings DictionarySettings { get; set; }
        public ReplicationSettings LocalClusterNotificationSettings { get; set; }
        
        /// <summary>
        /// Leaves every property null; only the second constructor creates the two lists.
        /// </summary>
        public SubscriptionsSynchroniserSettings() {}

        public SubscriptionsSynchroniserSettings(Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, RemoteClusterElement> clusterCollectionConfig, ScheduleElementCollection scheduleElementCollection)
        {
            this.RunSchedule = new List<Schedule>();
            // Repeating is only allowed when at most one schedule is configured: one element with
            // 30 minutes repeats every half hour, but two such elements each run just once a day.
            bool shouldRepeat = scheduleElementCollection.Count <= 1;
   
            for (int i = 0; i < scheduleElementCollection.Count; i++)
            {
                Schedule schedule = new Schedule();

                // Otherwise IntervalRepeat stays false and IntervalRepeatMinutes stays zero.
                if(scheduleElementCollection[i].IntervalRepeatMinutes > 0 & shouldRepeat)
                {
                    schedule.IntervalRepeat = true;
                    schedule.IntervalRepeatMinutes = scheduleElementCollection[i].IntervalRepeatMinutes;
                }
                schedule.Name = scheduleElementCollection[i].Name;
                schedule.Start = scheduleElementCollection[i].Start;
                RunSchedule.Add(schedule); 
            }

            this.Clusters = new List<Cluster>();

            for (int i = 0; i < clusterCollectionConfig.Count; i++)
            {
                this.Clusters.Add(new Cluster(clusterCollectionConfig[i]));
            }
        }
    }
}
