/*
 * Holds the static settings shared by data masking. These are the default mask strings that
 * replacers fall back to, fixed name constants, and the folder and file paths for temporary data,
 * the mapping tables, the replacement settings file and the UI log. Every path property is built
 * again on each read from the current temp folder or the machine-wide application data folder, so
 * nothing is cached. The activation flag is shared across the whole process and also depends on
 * whether the settings file exists on disk.
 */
using System.IO;

namespace ScoutUtil.Utils.DataMasking
{
    public static class Global
    {
        private static bool isDataMaskingActivated = false;

        /// <summary>
        /// Reads as true whenever the settings file exists, whatever value was stored. The setter
        /// only changes the stored flag, so assigning false has no visible effect while that file
        /// is present.
        /// </summary>
        public static bool IsDataMaskingActivated
        {
            get { return IsSettingTableExist || isDataMaskingActivated; }
            set { isDataMaskingActivated = value; }
        }

        public static string ExistingScoutBundlePath { get; set; }

        public const string ModuleKey = "DataMasking";

        public const string DefaultIPMask = "192";
        public const string DefaultDomainMask = "domain";
        public const string DefaultServerMask = "machine";
        public const string DefaultUsernameMask = "user";
        public const string DefaultApplicationNameMask = "application";
        public const string DefaultHypervisorMask = "hypervisor";
        public const string DefaultMachineCatalogMask = "catalog";
        public const string DefaultDeliverGroupMask = "deliverygroup";
        public const string DefaultWorkGroupMask = "OU";

        public const string strManifest = "Manifest.xml";
        public const string strUser = "ScoutUser";
        public const string strName = "Name";
        public const string strLocal = "Local";
        public const string strComputer = "Computer";

        /// <summary>
        /// Checks the disk on every read, so it follows the settings file being created or deleted
        /// while the process runs.
        /// </summary>
        public static bool IsSettingTableExist
        {
            get
            {
                return File.Exists(SettingTablePath);
            }            
        }
        
        public static string DataMaskingTempPath
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), @"Obrotro\Scout\");
            }
        }

        public static string DataMaskingDataPath
        {
            get
            {
                return Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData), @"Obrotro\TelemetryService\DataMasking");
            }
        }

        public static string ScoutLogPath
        {
            get
            {
                return Path.Combine(System.Environment.GetFolderPath(
                   System.Environment.SpecialFolder.CommonApplicationData), @"Obrotro\TelemetryService\ScoutUI.log");
            }
        }

        public static string MappingTablePath
        {
            get
            {
                return Path.Combine(DataMaskingDataPath, "RepalcementMapping.json");
            }
        }

        public static string MappingTableCsvPath
        {
            get
            {
                return Path.Combine(DataMaskingDataPath, "RepalcementMapping.csv");
            }
        }

        public static string SettingTablePath
        {
            get
            {
                return Path.Combine(DataMaskingDataPath, "RepalcementSetting.json");
            }
        }
  
    }
}
