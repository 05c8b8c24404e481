/*
 * Flattens a FeatureClass into a FeatureClassInfo record and maps each of its active directory
 * groups to a DirectoryGroup. FeatureClassesInfo is simply a list of these records with no members
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install.Metadata;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    /// <summary>
    /// Represents detailed information about the full list of features available on this storefront instance.
    /// </summary>
    public class FeatureClassesInfo : List<FeatureClassInfo>
    {
    }

    public class FeatureClassInfo
    {
        /// <summary>
        /// Leaves every property unset, including DirectoryGroups, which stays null unlike with the
        /// other constructor.
        /// </summary>
        public FeatureClassInfo() { }

        /// <summary>
        /// Reads featureClass directly, so a null argument throws. InstallCmdlet takes
        /// PowerShellAddCmdlet and Snapin takes PowerShellSnapin, so those names differ from the
        /// source.
        /// </summary>
        public FeatureClassInfo(FeatureClass featureClass)
        {
            Name = featureClass.Name;
            Type = featureClass.Type;
            ParentType = featureClass.ParentType;
            ClassDependencies = featureClass.ClassDependencies;
            InstanceFactoryType = featureClass.InstanceFactoryType;
            DirectoryGroups = new List<DirectoryGroup>();
            PackageFilename = featureClass.PackageFilename;
            // DirectoryGroups must already exist from the earlier assignment. Each GroupDTO
            // becomes a DirectoryGroup with empty pool and account lists; an empty
            // ActiveDirectoryGroups leaves the list empty, and a null one makes Select throw.
            DirectoryGroups.AddRange(featureClass.ActiveDirectoryGroups.Select(grp => new DirectoryGroup(grp)));
            InstallCmdlet = featureClass.PowerShellAddCmdlet;
            Snapin = featureClass.PowerShellSnapin;
        }

        public string PackageFilename { get; set; }
        public string InstanceFactoryType { get; set; }
        public List<FeatureDependency> ClassDependencies { get; set; }
        public string Name { get; set; }
        public Guid Type { get; set; }
        public Guid ParentType { get; set; }
        public List<DirectoryGroup> DirectoryGroups { get; set; }
        public string InstallCmdlet { get; set; }
        public string Snapin { get; set; }
    }
}
