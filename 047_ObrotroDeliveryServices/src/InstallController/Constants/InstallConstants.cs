/*
 * Holds the shared names, GUIDs and paths the install controller uses as keys into feature
 * instance data, as folder and file names in the backup layout, and to identify features. Values
 * are either compile-time constants or static readonly fields created once when the class is first
 * used. ServiceInstance.GetRootConfigFileName looks up ConfigurationLocationKey in a feature
 * instance's data to pick that instance's root configuration file out of its backed-up files.
 */
using System;
using System.Collections.Generic;


namespace Obrotro.DeliveryServices.InstallController.Constants
{
    /// <summary>
    /// Constants used by the install controller.
    /// </summary>
    public class InstallConstants
    {
        /// <summary>
        /// Guid parsing accepts upper- or lower-case hex, so the mixed casing across these GUIDs
        /// has no effect on equality checks.
        /// </summary>
        public static readonly Guid StoreFrontUpgradeCode = new Guid("5a29cf52-7e0f-40a1-b6f6-ceaa47ce86c2");
        public static readonly Guid StoreFrontSingleInstallerUpgradeCode = new Guid("202F4969-335A-4D41-AE0C-71154F4C0C21");
        /// <summary>
        /// Parsed into four components (1, 2, 99, 0); Version comparisons order by major, then
        /// minor, build and revision.
        /// </summary>
        public readonly static Version Zeus3StoreFrontSnapshotVersion = new Version("1.2.99.0");
        /// <summary>
        /// Being readonly fixes only the list reference, so its contents are one list shared by
        /// every caller of this field.
        /// </summary>
        public readonly static List<string> ReceiverX1CustomFolders = new List<string> { "custom", "customweb", "plugins" };

        public const string WindowsServiceReadOnlyKey = "WindowsServiceName";
        public const string StartServiceKey = "StartService";
        public const string IsServiceReadOnlyKey = "IsService";
        public const string VirtualPathDataKey = "VirtualPath";
        public const string SiteIDDataKey = "SiteID";
        public const string AccountsBackupFolder = "Accounts";
        public const string DeployFolderKey = "DeployFolder";
        /// <summary>
        /// Only the file-name part of the stored value is used, matched case-insensitively against
        /// the end of each backed-up file path. When the key is missing or empty, the first file
        /// ending in ".config" is taken instead.
        /// </summary>
        public const string ConfigurationLocationKey = "ConfigLocation";
        public const string PlatfromRegistryExportFilename = "DeliveryServices.reg";
        public const string ManagementConsoleRegistryExportFilename = "DeliveryServicesManagement.reg";

        //Receiver Web UI
        public static readonly Guid WebReceiverGuid = new Guid("d1f86b08-6a5e-4552-b773-ff7a84edd904");
        public static readonly Guid DesktopApplianceGuid = new Guid("b21f23a2-82a3-4767-ba58-3ceda2b9fe0e");
        public static readonly Guid PNRSGuid = new Guid("030DE786-4C97-4DD1-A03A-DCEF2BB58E8C");

        // Resource Feed
        public static readonly Guid ResourcesCoreGuid = new Guid("879ab142-f796-4d9c-9523-a46848299025");
        public static readonly Guid DazzleResourcesGuid = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");

        // Component Assembly
        public static readonly Guid CredentialWalletGuid = new Guid("dc573003-ee17-4775-a175-39b894536d35");
        public static readonly Guid WCFWorkflowGuid = new Guid("96eb9205-d698-4c0f-96c1-4faec6e6133f");

        //Service Options
        public static readonly Guid ConfigurationReplicationGuid = new Guid("E6BB3590-D9BD-4e76-8D4D-A340A8635413");
        public static readonly Guid SubscriptionsStoreServiceGuid = new Guid("43102B74-C9D6-428C-AF31-9A0AF4C14073");
        public static readonly Guid ClusterManagementGuid = new Guid("4A9F261E-DB72-4980-A8CA-09E81927A766");
        public static readonly Guid AuthenticationCoreGuid = new Guid("f6187c57-9ed1-4169-9c81-bfd94c9b1123");
        public static readonly Guid ClusteredCredentialWalletGuid = new Guid("aacd286f-e11c-48a3-a8ac-8020373a0f29");

        //Framework
        public const string FrameworkControllerData = "FrameworkControllerData";
        public const string FrameworkRepositoryKey = "DirectoryPath";
        public const string FrameworkInstallDir = "InstallDir";
        public const string FrameworkRepositoryName = "Framework.xml";
        public const string FeatureStateRepositoryName = "FeatureData.xml";
        /// <summary>
        /// Contains no hive name, so it is resolved under whichever root registry key the caller
        /// opens; the verbatim string keeps each backslash literal.
        /// </summary>
        public const string FrameworkRegistryKeyPath = @"Software\Obrotro\DeliveryServices\FrameworkControllerData";

        //Backup directory structure
        public const string CertificateBackupFolder = "Certificates";
        public const string FrameworkBackupFolder = "Framework";
        public const string FrameworkInstanceFolder = "FrameworkData";
        public const string FeatureStateFolder = "FeatureData";
        public const string InstanceBackupFolder = "Instances";
        public const string RegistryBackupFolder = "Registry";
        /// <summary>
        /// These extensions carry no leading dot, unlike MergeFileExtension and XsltFileExtension,
        /// so callers joining them to a file name must add the dot.
        /// </summary>
        public const string PermissionFileExtension = "permisisons";
        public const string FeatureGroupFileExtension = "grps";
        public const string FeatureGroupFileName = "FeatureGroupMembership";
        public const string WebAppPoolFileExtension = "apppool";
        public const string LogPrefix = "StoreFrontInstallation";
        /// <summary>
        /// Relative path that already ends with a separator, so a file name can be appended
        /// directly.
        /// </summary>
        public const string LogsPath = @"Admin\logs\";
        public const string PackagesPath = @"FeaturePackages";
        public const string MergeFileExtension = ".merge";
        public const string XsltFileExtension = ".xslt";
        public const string CompleteMarkerFileName = "BackupCompletedDateTime.txt";

        // Obsolete Components
        public readonly static List<Guid> ObsoleteFeatures = new List<Guid>()
        {
            DesktopApplianceGuid
        };
    }
}
