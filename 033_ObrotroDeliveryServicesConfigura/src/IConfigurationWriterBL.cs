/*
 * Write side of configuration replication: removing servers from the cluster, installing feature
 * classes, and removing, adding or updating feature instances; ConfigurationWriterBL implements
 * it.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    public interface IConfigurationWriterBL
    {
        void RemoveServersFromCluster();
        void InstallFeatureClasses(string[] featurePackages);
        void RemoveFeatureInstances(Guid[] instances);
        void AddFeatureInstance(FeatureInstanceInfo instance, FeatureClassInfo featureClass);
        void AddFeatureInstances(List<FeatureInstanceInfo> instancesToCreate, List<FeatureClassInfo> featureClasses);
        void UpdateFeatureInstancesData(List<FeatureInstanceInfo> instancesToUpdate);
    }
}
