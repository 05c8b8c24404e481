/*
 * Holds the state behind the HTML5 wizard page: the deployment mode, the plugin and launch flags,
 * and, for each of the Windows and Mac installers, a source kind with either a local uploaded file
 * or a remote URL. OnSetWebReceiver loads these values from the site summary, then looks up each
 * configured file name in its upload directory. BrowseFileCommand later feeds the user's choices
 * in through SetSelectedFile. Several setters cascade into others: turning HTML5 off clears the
 * plugin flag, which in turn clears upgrade at logon. UpdateIsValidFlags checks only the source
 * chosen for each platform, and DoSaveChanges sends the values through WebReceiversBL and copies
 * them back onto the summary.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;

    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    public class ConfigureHTML5ViewModel : WebReceiverPageViewModelBase
    {
        /// <summary>
        /// These extensions are written in lower case because IsValidFilename lowercases the name
        /// before comparing. They also serve as the "*.ext" search pattern when the upload
        /// directory is scanned.
        /// </summary>
        private const string MacInstallerExtension = ".dmg";
        private const string WindowsInstallerExtension = ".exe";

        private HTML5Settings deploymentType;

        private InstallerSourceType sourceTypeWindows;
        private InstallerSourceType sourceTypeMac;

        private bool enabledHDXPlugin;
        private bool upgradeAtLogon;
        private bool singleTabLaunch;

        /// <summary>
        /// Holds display text rather than a disk path: either "virtual path/file name" or the
        /// no-file resource text. The disk path is kept in WindowsFilePathToUpload.
        /// </summary>
        private string localFilePathWindows;
        private string remoteFilePathWindows;

        private string remoteFilePathMac;
        private string localFilePathMac;

        /// <summary>
        /// These are disk directories that SetLocalFileInfo scans for an installer whose name
        /// matches the configured file.
        /// </summary>
        private string uploadPathMac;
        private string uploadPathWindows;

        private string uploadPathWindowsTooltip;
        private string uploadPathMacTooltip;

        private string macSourceTypeLabelText;
        private string windowsSourceTypeLabelText;

        #region Properties for View Binding

        /// <summary>
        /// The handler of Set Windows Path command
        /// </summary>
        public ICommand SetWindowsPath
        {
            get
            {
                // Each read builds a new command bound to the Windows installer kind.
                return new BrowseFileCommand(this, InstallerType.Windows);
            }
        }


        /// <summary>
        /// The handler of Set Mac Path command
        /// </summary>
        public ICommand SetMacPath
        {
            get
            {
                return new BrowseFileCommand(this, InstallerType.Mac);
            }
        }

        /// <summary>
        /// The configured Windows path read from the site summary
        /// </summary> 
        private string ConfiguredPathWindows { get; set; }

        /// <summary>
        /// The prefix placed in front of the file name when SetVirtualPathForFile builds
        /// LocalFilePathWindows.
        /// </summary>
        private string VirtualPathWindows { get; set; }

        public string UploadPathWindows
        {
            get { return uploadPathWindows; }
            // Setting the upload directory also rebuilds the tooltip from a resource format
            // string. The change notification is raised through the tooltip setter.
            set
            {
                uploadPathWindows = value;
                UploadPathWindowsTooltip = String.Format(Resources.ConfigureHTML5_PathForWindowsReceiver, uploadPathWindows);
            }
        }

        public string UploadPathWindowsTooltip
        {
            get { return uploadPathWindowsTooltip; }
            set
            {
                uploadPathWindowsTooltip = value;
                OnPropertyChanged("UploadPathWindowsTooltip");
            }
        }

        public string MacSourceTypeLabelText
        {
            get
            {
                return macSourceTypeLabelText;
            }

            set
            {
                // A notification is raised only when the text actually changes.
                if (macSourceTypeLabelText != value)
                {
                    macSourceTypeLabelText = value;
                    OnPropertyChanged("MacSourceTypeLabelText");
                }
            }
        }

        public string WindowsSourceTypeLabelText
        {
            get
            {
                return windowsSourceTypeLabelText;
            }

            set
            {
                if (windowsSourceTypeLabelText != value)
                {
                    windowsSourceTypeLabelText = value;
                    OnPropertyChanged("WindowsSourceTypeLabelText");
                }
            }
        }

        /// <summary>
        /// The configured Mac path read from the site summary
        /// </summary> 
        private string ConfiguredPathMac { get; set; }

        private string VirtualPathMac { get; set; }

        private string UploadPathMac
        {
            get
            {
                return uploadPathMac;
            }

            set
            {
                uploadPathMac = value;
                UploadPathMacTooltip = String.Format(Resources.ConfigureHTML5_PathForMacReceiver, uploadPathMac);
            }
        }

        public string UploadPathMacTooltip
        {
            get
            {
                return uploadPathMacTooltip;
            }

            set
            {
                uploadPathMacTooltip = value;
                OnPropertyChanged("UploadPathMacTooltip");
            }
        }

        /// <summary>
        /// The full disk path that DoSaveChanges sends in local-file mode. It is empty when
        /// SetLocalFileInfo finds no matching file.
        /// </summary>
        private string MacFilePathToUpload { get; set; }

        private string WindowsFilePathToUpload { get; set; }

        public string LocalFilePathWindows
        {
            get
            {
                return localFilePathWindows;
            }

            set
            {
                localFilePathWindows = value;
                OnPropertyChanged("LocalFilePathWindows");
            }
        }

        public string RemoteFilePathWindows
        {
            get
            {
                return remoteFilePathWindows;
            }

            set
            {
                remoteFilePathWindows = value;
                OnPropertyChanged("RemoteFilePathWindows");
            }
        }

        public string RemoteFilePathMac
        {
            get
            {
                return remoteFilePathMac;
            }

            set
            {
                remoteFilePathMac = value;
                OnPropertyChanged("RemoteFilePathMac");
            }
        }

        public string LocalFilePathMac
        {
            get
            {
                return localFilePathMac;
            }

            set
            {
                localFilePathMac = value;
                OnPropertyChanged("LocalFilePathMac");
            }
        }

        public InstallerSourceType SourceTypeWindows
        {
            get
            {
                return sourceTypeWindows;
            }

            set
            {
                // Because of this guard, the label and the upgrade-at-logon rule run only when the
                // source kind actually changes.
                if (value != sourceTypeWindows)
                {
                    sourceTypeWindows = value;
                    OnPropertyChanged("SourceTypeWindows");

                    // Upgrade at logon is cleared once neither platform uses a local file. For
                    // example, with Mac already on ExternalUrlLocation, switching Windows to
                    // ExternalUrlLocation sets it to false. Switching back to a local file does
                    // not restore it.
                    if (sourceTypeWindows != InstallerSourceType.LocalFileSystem && sourceTypeMac != InstallerSourceType.LocalFileSystem)
                    {
                        UpgradeAtLogon = false;
                    }

                    // The URL source uses the resource label whose name includes access text, and
                    // every other source kind uses the plain label.
                    WindowsSourceTypeLabelText = (sourceTypeWindows == InstallerSourceType.ExternalUrlLocation
                                                     ? Resources.ConfigureHTML5_Page_LabelWithAccessText_WindowsSourcePath
                                                     : Resources.ConfigureHTML5_Page_Label_WindowsSourcePath);
                }
            }
        }
        public InstallerSourceType SourceTypeMac
        {
            get
            {
                return sourceTypeMac;
            }

            set
            {
                if (value != sourceTypeMac)
                {
                    sourceTypeMac = value;
                    OnPropertyChanged("SourceTypeMac");

                    if (sourceTypeMac != InstallerSourceType.LocalFileSystem && sourceTypeWindows != InstallerSourceType.LocalFileSystem)
                    {
                        UpgradeAtLogon = false;
                    }

                    MacSourceTypeLabelText = (sourceTypeMac == InstallerSourceType.ExternalUrlLocation
                                                     ? Resources.ConfigureHTML5_Page_LabelWithAccessText_MacSourcePath
                                                     : Resources.ConfigureHTML5_Page_Label_MacSourcePath);
                }
            }
        }

        public bool EnabledHDXPlugin
        {
            get
            {
                return enabledHDXPlugin;
            }

            set
            {
                enabledHDXPlugin = value;
                // Disabling the plugin forces upgrade at logon off, while enabling it leaves
                // upgrade at logon as it was.
                if (!enabledHDXPlugin)
                {
                    UpgradeAtLogon = false;
                }

                OnPropertyChanged("EnabledHDXPlugin");
            }
        }

        public bool UpgradeAtLogon
        {
            get
            {
                return upgradeAtLogon;
            }

            set
            {
                upgradeAtLogon = value;
                OnPropertyChanged("UpgradeAtLogon");
            }
        }

        public bool SingleTabLaunch
        {
            get
            {
                return singleTabLaunch;
            }

            set
            {
                singleTabLaunch = value;
                OnPropertyChanged("SingleTabLaunch");
            }
        }

        public HTML5Settings DeploymentType
        {
            get
            {
                return deploymentType;
            }

            set
            {
                deploymentType = value;
                OnPropertyChanged("DeploymentType");

                // Preferred clears SingleTabLaunch, and Off clears EnabledHDXPlugin, which in turn
                // clears UpgradeAtLogon. Any other setting leaves both flags alone.
                if (deploymentType == HTML5Settings.Preferred)
                {
                    SingleTabLaunch = false;
                }
                else if (deploymentType == HTML5Settings.Off)
                {
                    EnabledHDXPlugin = false;
                }
            }
        }
        #endregion

        #region Abstract Implementations
        public override string DisplayName
        {
            get { return Resources.ConfigureHTML5_Page_Name; }
        }
        public override string TitleText
        {
            get { return Resources.ConfigureHTML5_Page_Title; }
        }
        public override string DescriptionText
        {
            get { return Resources.ConfigureHTML5_Page_Description; }
        }
        #endregion

        #region Internal Implementations
        /// <summary>
        ///  Save the selected file path to the "PathToUpload" based on the designated installer type,
        ///  and then set the location display &amp; virtual path to display 
        /// </summary>
        /// <param name="filename">selected file name to display</param>
        /// <param name="filePath">selected file full path to upload</param>
        /// <param name="installerType">installer type of the file selected, Mac or Windows</param>
        internal void SetSelectedFile(string filename, string filePath, InstallerType installerType)
        {
            // Stores the full path for upload, then replaces the display text. For example, file
            // "setup.exe" with VirtualPathWindows "/clients" gives LocalFilePathWindows
            // "/clients/setup.exe".
            switch (installerType)
            {
                case InstallerType.Mac:
                    MacFilePathToUpload = filePath;
                    SetVirtualPathForFile(InstallerType.Mac, filename);
                    break;
                case InstallerType.Windows:
                    WindowsFilePathToUpload = filePath;
                    SetVirtualPathForFile(InstallerType.Windows, filename);
                    break;
            }
        }
        /// <summary>
        /// Loads the local file and set the virtual path with the file name
        /// </summary>
        /// <param name="installerType">installer type, Mac or Windows</param>
        /// <param name="fileName">file name of the upload file</param>
        private void SetLocalFileInfo(InstallerType installerType, string fileName)
        {
            // These start empty so that any failure below still ends with an empty upload path and
            // the no-file display text.
            string virtualFileName = string.Empty;
            string uploadFilePath = string.Empty;

            try
            {
                // Selects the platform's upload directory and its "*.dmg" or "*.exe" search
                // pattern.
                string uploadPath = installerType == InstallerType.Mac ? UploadPathMac : UploadPathWindows;
                string extension = installerType == InstallerType.Mac
                                   ? String.Format("*{0}", MacInstallerExtension)
                                   : String.Format("*{0}", WindowsInstallerExtension);
                // Find the file with the given name in the upload directory.
                if (Directory.Exists(uploadPath))
                {
                    // Only the top level of the directory is searched, and names are compared with
                    // ordinal, case-sensitive Equals. Single throws when there are zero or several
                    // matches, and the catch below then leaves uploadFilePath empty. A missing
                    // directory also leaves it empty, without throwing.
                    uploadFilePath = Directory.GetFiles(uploadPath, extension, SearchOption.TopDirectoryOnly).Where(
                        x =>
                            {
                                string path = Path.GetFileName(x);
                                return path != null && path.Equals(fileName);
                            })
                        .Single();
                }

                if (!string.IsNullOrEmpty(uploadFilePath))
                {
                    // This equals fileName when a match was found, because the match was made on
                    // that exact name.
                    virtualFileName = Path.GetFileName(uploadFilePath);
                }
            }
            catch
            {
                // Files will not exist at the initial stage
            }

            // The upload path is overwritten even when it is empty, so a save in local-file mode
            // then sends an empty path for this platform.
            switch (installerType)
            {
                case InstallerType.Mac:
                    MacFilePathToUpload = uploadFilePath;
                    break;
                case InstallerType.Windows:
                    WindowsFilePathToUpload = uploadFilePath;
                    break;
            }

            // This call always rewrites LocalFilePathMac or LocalFilePathWindows. The values
            // OnSetWebReceiver assigned from the configured paths are therefore replaced by the
            // result of the upload-directory lookup.
            SetVirtualPathForFile(installerType, virtualFileName);
        }

        private void SetVirtualPathForFile(InstallerType installerType, string fileName)
        {
            switch (installerType)
            {
                case InstallerType.Mac:
                    // An empty name shows the no-file resource text, which IsLocalFileSpecifed
                    // treats as "nothing chosen". Otherwise the text is the virtual path and the
                    // name joined with "/".
                    LocalFilePathMac = string.IsNullOrEmpty(fileName) ? Resources.ConfigureHTML5_NoFileAvailable : string.Format("{0}/{1}", VirtualPathMac, fileName);
                    break;
                case InstallerType.Windows:
                    LocalFilePathWindows = string.IsNullOrEmpty(fileName) ? Resources.ConfigureHTML5_NoFileAvailable : string.Format("{0}/{1}", VirtualPathWindows, fileName);
                    break;

            }
        }

        /// <summary>
        /// The order matters. DeploymentType is set first, so anything it clears is then
        /// overwritten by the stored SingleTabLaunch and EnabledHDXPlugin values. A stored plugin
        /// value of false, or source kinds set after UpgradeAtLogon, can still clear upgrade at
        /// logon through the cascades.
        /// </summary>
        protected override void OnSetWebReceiver()
        {
            // When there is no summary, every field keeps its current value.
            if (WebReceiverSiteSummary != null)
            {
                DeploymentType = WebReceiverSiteSummary.HTML5Setting;
                SingleTabLaunch = WebReceiverSiteSummary.SingleTabLaunch;
                UpgradeAtLogon = WebReceiverSiteSummary.UpdateAtLogin;
                EnabledHDXPlugin = WebReceiverSiteSummary.EnabledHDXPlugin;
                ConfiguredPathWindows = WebReceiverSiteSummary.Win32Path;

                VirtualPathWindows = WebReceiverSiteSummary.WindowsInstallerVirtualPath;
                UploadPathWindows = WebReceiverSiteSummary.WindowsInstallerUploadPath;

                ConfiguredPathMac = WebReceiverSiteSummary.MacOSPath;

                VirtualPathMac = WebReceiverSiteSummary.MacInstallerVirtualPath;
                UploadPathMac = WebReceiverSiteSummary.MacInstallerUploadPath;

                SourceTypeWindows = WebReceiverSiteSummary.InstallerWindowsSourceType;
                SourceTypeMac = WebReceiverSiteSummary.InstallerMacSourceType;

                // Both URLs are reset first, so a platform whose source is not a URL shows an
                // empty remote path.
                RemoteFilePathMac = string.Empty;
                RemoteFilePathWindows = string.Empty;

                switch (SourceTypeWindows)
                {
                    case InstallerSourceType.LocalFileSystem:
                        LocalFilePathWindows = ConfiguredPathWindows;
                        break;
                    case InstallerSourceType.ExternalUrlLocation:
                        RemoteFilePathWindows = ConfiguredPathWindows;
                        break;
                }

                switch (SourceTypeMac)
                {
                    case InstallerSourceType.LocalFileSystem:
                        LocalFilePathMac = ConfiguredPathMac;
                        break;
                    case InstallerSourceType.ExternalUrlLocation:
                        RemoteFilePathMac = ConfiguredPathMac;
                        break;
                }

                // To get the Virtual path from upload path, by using the file name
                SetLocalFileInfo(InstallerType.Mac, Path.GetFileName(ConfiguredPathMac));
                SetLocalFileInfo(InstallerType.Windows, Path.GetFileName(ConfiguredPathWindows));
            }
        }


        /// <summary>
        /// Each check can overwrite the previous one, so when both platforms fail, the Mac reason
        /// is the one shown.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            IsValid = true;
            InvalidReason = string.Empty;

            // Don't check if HTML5 disabled or Auto Update disabled
            if (DeploymentType == HTML5Settings.Off || !EnabledHDXPlugin)
            {
                return;
            }

            // Check Windows data
            if (SourceTypeWindows == InstallerSourceType.LocalFileSystem)
            {
                // This checks the display text, which holds the no-file resource text when no
                // matching upload was found.
                if (!IsLocalFileSpecifed(LocalFilePathWindows))
                {
                    IsValid = false;
                    InvalidReason = Resources.ConfigureHTML5_InvalidReason_WindowsLocalFileNotSpecified;
                }
            }
            else if (SourceTypeWindows == InstallerSourceType.ExternalUrlLocation)
            {
                if (!IsValidUrlForInstaller(RemoteFilePathWindows, WindowsInstallerExtension))
                {
                    IsValid = false;
                    InvalidReason = Resources.ConfigureHTML5_InvalidReason_InvalidWindowsRemotePath;
                }
            }

            // Check Mac data
            if (SourceTypeMac == InstallerSourceType.LocalFileSystem)
            {
                if (!IsLocalFileSpecifed(LocalFilePathMac))
                {
                    IsValid = false;
                    InvalidReason = Resources.ConfigureHTML5_InvalidReason_MacLocalFileNotSpecified;
                }
            }
            else if (SourceTypeMac == InstallerSourceType.ExternalUrlLocation)
            {
                if (!IsValidUrlForInstaller(RemoteFilePathMac, MacInstallerExtension))
                {
                    IsValid = false;
                    InvalidReason = Resources.ConfigureHTML5_InvalidReason_InvalidMacRemotePath;
                }
            }
        }

        /// <summary>
        /// Returns false for null, empty, or the no-file resource text, compared
        /// case-insensitively.
        /// </summary>
        private bool IsLocalFileSpecifed(string localPath)
        {
            return !string.IsNullOrEmpty(localPath) && !localPath.Equals(Resources.ConfigureHTML5_NoFileAvailable, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether the uri is valid for HTML5 Windows/Mac Installer.
        /// </summary>
        /// <param name="pathToValidate">HTML5 Windows/Mac Installer path.</param>
        /// <returns>True if the Installer path is valid. Else false</returns>
        private bool IsValidUrlForInstaller(string pathToValidate, string fileExtension)
        {
            try 
            {
                if (string.IsNullOrEmpty(pathToValidate))
                {
                    return false;
                }

                // Validate Filename
                Uri uri = new Uri(pathToValidate);
                // The query string is not part of Segments, so only the path's last segment has to
                // carry the installer extension.
                if (!IsValidFilename(uri.Segments[uri.Segments.Length - 1], fileExtension))
                {
                    return false;
                }

                // Validate URI
                // Ensure:
                //    Uri is absolute and has an authority
                //    Uri must not be a UNC path
                if (uri.IsAbsoluteUri && !String.IsNullOrEmpty(uri.Authority) && !uri.IsUnc)
                {
                    return true;
                }
            }
            catch 
            {
                // fell through for any errors - because at this point the URI is deemed to be invalid.
            }

            return false;
        }

        private bool IsValidFilename(string fileName, string fileExtension)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // The name passes when it contains none of the characters that file names disallow and
            // its lowercased form ends with the given extension.
            return (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0) && fileName.ToLower().EndsWith(fileExtension);
        }

        /// <summary>
        /// Both overloads share DoSaveChanges. This one targets the summary the page was loaded
        /// from.
        /// </summary>
        public override void SaveChanges()
        {
            DoSaveChanges(WebReceiverSiteSummary);
        }

        public override void SaveChanges(SiteSummaryBase siteSummary)
        {
            DoSaveChanges(siteSummary);
        }

        /// <summary>
        /// Local-file mode sends the disk path found or chosen, URL mode sends the remote path, and
        /// any other source kind sends an empty string. The summary is then read again so that
        /// HTML5Version reflects the update just applied.
        /// </summary>
        private void DoSaveChanges(SiteSummaryBase siteSummary)
        {
            string newPathMac = string.Empty;
            string newPathWindows = string.Empty;

            switch (SourceTypeWindows)
            {
                case InstallerSourceType.LocalFileSystem:
                    newPathWindows = WindowsFilePathToUpload;
                    break;
                case InstallerSourceType.ExternalUrlLocation:
                    newPathWindows = RemoteFilePathWindows;
                    break;
            }

            switch (SourceTypeMac)
            {
                case InstallerSourceType.LocalFileSystem:
                    newPathMac = MacFilePathToUpload;
                    break;
                case InstallerSourceType.ExternalUrlLocation:
                    newPathMac = RemoteFilePathMac;
                    break;
            }
           
            WebReceiversBL.UpdateHTML5Config(siteSummary.IISSiteDetails, DeploymentType, newPathWindows, newPathMac, UpgradeAtLogon, SingleTabLaunch, EnabledHDXPlugin);

            var wrss = WebReceiversBL.GetSummary(siteSummary.IISSiteDetails);
            var html5Version = wrss.HTML5Version;

            Logger.TraceInfo("[DeploymentType : {0}] [HTML5V: {1}]", wrss.HTML5Setting, wrss.HTML5Version);

            // Values are copied back only when the summary is a WebReceiverSiteSummary, so other
            // summary types receive just the WebReceiversBL update.
            var ws = siteSummary as WebReceiverSiteSummary;
            if (ws != null)
            {
                ws.HTML5Version = html5Version;
                ws.HTML5Setting = DeploymentType;
                ws.UpdateAtLogin = UpgradeAtLogon;
                ws.SingleTabLaunch = SingleTabLaunch;
                ws.EnabledHDXPlugin = EnabledHDXPlugin;

                ws.InstallerWindowsSourceType = SourceTypeWindows;
                ws.InstallerMacSourceType = SourceTypeMac;

                ws.MacInstallerVirtualPath = VirtualPathMac;
                ws.WindowsInstallerVirtualPath = VirtualPathWindows;

                switch (SourceTypeWindows)
                {
                    case InstallerSourceType.LocalFileSystem:
                        // In local-file mode the display text is stored here rather than the disk
                        // path. A later OnSetWebReceiver on this summary recovers the file name
                        // from it with Path.GetFileName.
                        ws.Win32Path = LocalFilePathWindows;
                        break;
                    case InstallerSourceType.ExternalUrlLocation:
                        ws.Win32Path = RemoteFilePathWindows;
                        break;
                }

                switch (SourceTypeMac)
                {
                    case InstallerSourceType.LocalFileSystem:
                        ws.MacOSPath = LocalFilePathMac;
                        break;
                    case InstallerSourceType.ExternalUrlLocation:
                        ws.MacOSPath = RemoteFilePathMac;
                        break;
                }
            }
        }

        #endregion
    }
}
