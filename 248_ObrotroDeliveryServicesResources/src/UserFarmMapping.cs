/*
 * Plain settable data types describe a named mapping that holds user groups and sets of equivalent
 * farms, each set split into primary and backup farm lists with a load balance mode. Only
 * EquivalentFarmSet has behavior: ToString flattens a set into one line of text.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// Failover is 0, so a set whose mode is never assigned reports Failover by default.
    /// </summary>
    public enum LoadBalanceMode:int
    {
        Failover=0,LoadBalanced =1
    }

}

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell
{

    public class EquivalentFarmSet
    {
        public override string ToString()
        {
            String arrayPrimary = PrimaryFarms.ToArrayString(" ");
            String arrayBackup = BackupFarms.ToArrayString(" ");

            // Name is left out of this text, and every field ends with "; ", so the result has a
            // trailing separator.
            String display = String.Format(
                "Aggregation group: {0}; " +
                "Load balance mode: {1}; " +
                "Identical: {2}; " +
                "Primary farms: {3}; " +
                "Backup farms: {4}; "
                , AggregationGroup, LoadBalanceMode, FarmsAreIdentical, arrayPrimary, arrayBackup);

            return display;
        }

        public string Name { get; set;}
        public string AggregationGroup { get; set; }
        public LoadBalanceMode LoadBalanceMode { get; set; }
        public bool FarmsAreIdentical { get; set; }

        public List<String> PrimaryFarms { get; set; }
        public List<String> BackupFarms { get; set; }
    }

    public class Group
    {
        public string Name { get; set;}
        public string Sid { get; set; }
    }

    /// <summary>
    /// Groups and farm sets sit in separate lists; nothing here links a given group to a given set.
    /// </summary>
    public class UserFarmMapping
    {
        public string Name { get; set;}

        public List<Group> Groups { get; set;}
        public List<EquivalentFarmSet> EquivalentFarmSets { get; set; }
    }

}
