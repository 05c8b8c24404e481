using System;
using System.IO;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// DSPath class holds information about all the paths related to the DS install
    /// </summary>
    public class DSPath
    {
        /// <summary>
        /// path of Features folder on disk
        /// </summary>
        public const string ExpandedFeaturesPath = @"Features\";

        /// <summary>
        /// path of Feature packages folder on disk
        /// </summary>
        public const string FeaturePackagesPath = @"FeaturePackages\";

        /// <summary>
        /// path of Feature's admin folder on disk relative to the install folder
        /// </summary>
        public const string FeatureAdminPath = @"Admin\";

        /// <summary>
        /// path of the Template folder on disk relative to the install path
        /// </summary>
        public const string TemplatePath = @"Template\";

        /// <summary>
        /// default log path
        /// </summary>
        public const string DefaultLogsPath = @"Admin\logs\";

        /// <summary>
        /// tracing path
        /// </summary>
        public const string TracingPath = @"Admin\trace\";

        /// <summary>
        /// path of the feature metadata file on disk
        /// </summary>
        public const string MetadataFile = @"admin\MetaData.xml";

        /// <summary>
        /// path of the feature manifest file on disk
        /// </summary>
        public const string ManifestFile = @"admin\Manifest.xml";

        /// <summary>
        /// path of the file with the default configuration merge to MTC configuration
        /// </summary>
        public const string ConfigMergeFile = "web.merge.config";

        /// <summary>
        /// path of the configuration unmerge file
        /// </summary>
        public const string ConfigUnmergeFile = "web.unmerge.config";

        /// <summary>
        /// PowerShell SDK folder
        /// </summary>
        public const string PowerShellSdk = @"PowerShellSDK\";

        /// <summary>
        /// Null means no custom log folder was given, and LogPath then falls back to Admin\logs\
        /// under InstallDir. A non-null value always ends with a backslash.
        /// </summary>
        private readonly string logsPath;

        /// <summary>
        /// Initializes a new instance of the DSPath class.
        /// </summary>
        /// <param name="installDir">Path of the framework</param>
        public DSPath(string installDir)
        {
            // An empty string is rejected the same way as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(installDir))
            {
                throw new ArgumentNullException("installDir");
            }

            InstallDir = installDir;
            logsPath = null;
        }

        /// <summary>
        /// Initializes a new instance of the DSPath class.
        /// </summary>
        /// <param name="installDir">Path of the framework</param>
        /// <param name="logFilesPath">Path to store log files</param>
        public DSPath(string installDir, string logFilesPath = null)
        {
            // A call that passes only installDir binds to the one-parameter constructor above,
            // because overload resolution prefers the candidate that needs no default argument.
            if (string.IsNullOrEmpty(installDir))
            {
                throw new ArgumentNullException("installDir");
            }

            InstallDir = installDir;
            
            // An empty log path counts as not given, so LogPath uses the default folder.
            if (string.IsNullOrEmpty(logFilesPath))
            {
                logFilesPath = null;
            }
            else if (!logFilesPath.EndsWith(@"\"))
            {
                // Keeps custom log paths in the same trailing-backslash form as the defaults, e.g.
                // D:\Logs becomes D:\Logs\.
                logFilesPath += @"\";
            }

            logsPath = logFilesPath;
        }

        /// <summary>
        /// Gets the install directory.
        /// </summary>
        public string InstallDir { get; private set; }

        /// <summary>
        /// Gets the features folder path.
        /// </summary>
        public string FeaturesPath
        {
            // Path.Combine inserts the separator, so C:\DS yields C:\DS\Features\. The constant's
            // trailing backslash is kept, as in the other folder paths.
            get { return Path.Combine(InstallDir, DSPath.ExpandedFeaturesPath); }
        }

        /// <summary>
        /// Gets the feature packages folder path.
        /// </summary>
        public string PackagesPath
        {
            get { return Path.Combine(InstallDir, DSPath.FeaturePackagesPath); }
        }

        /// <summary>
        /// Gets the PowerShell SDK folder.
        /// </summary>
        public string PowerShellSdkPath
        {
            get { return Path.Combine(InstallDir, DSPath.PowerShellSdk); }
        }

        /// <summary>
        /// Gets the path of the DS log files
        /// </summary>
        public string LogPath
        {
            // A custom log path is returned as given and is not combined with InstallDir.
            get { return logsPath ?? Path.Combine(InstallDir, DSPath.DefaultLogsPath); }
        }

        /// <summary>
        /// Gets the path of the DS power shell trace files
        /// </summary>
        public string TracePath
        {
            get { return Path.Combine(InstallDir, DSPath.TracingPath); }
        }

        /// <summary>
        /// Call this before extracting Features on disk
        /// </summary>
        public void EnsureFeaturesPathExists()
        {
            // Extractor creates its per-package temporary folders under this path.
            EnsureDirectoryExists(FeaturesPath);
        }

        /// <summary>
        /// Ensures the existence of the directory specified by directoryPath.
        /// </summary>
        /// <param name="directoryPath">the path of the directory. </param>
        public static void EnsureDirectoryExists(string directoryPath)
        {
            if (string.IsNullOrEmpty(directoryPath))
            {
                throw new ArgumentNullException("directoryPath");
            }

            // CreateDirectory also creates any missing parent folders, so a deep path needs no
            // earlier calls.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }
    }
}
