using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the server (WebReceiver) settings for the resource services.
    /// <example>
    ///     <resourcesservice>
    ///         <persistenticoncacheenabled>false</persistenticoncacheenabled>
    ///         <icafilecacheexpiry>30</icafilecacheexpiry>
    ///     </resourcesservice>
    /// </example>
    /// </summary>
    public class ResourcesService : IConfigObject
    {
        /// <summary>
        /// Defines whether Icons file should be saved or read from disk at the file system.
        /// Enabling this will mean that icons are downloaded and saved to disk the first time around from the WebReceiver server,
        /// on the second request the server will check whether an icon exists before requesting it contents and updating it if needed.
        /// </summary>
        public bool PersistentIconCacheEnabled { get; set; }

        /// <summary>
        /// Identifies the time interval for ICA file cache expiration.
        /// </summary>
        public int IcaFileCacheExpiry { get; set; }

        /// <summary>
        /// How large the icon should be downloaded when persisting the icon on disk
        /// </summary>
        public int IconSize { get; set; }

        /// <summary>
        /// Determines if the desktop viewer should be displayed
        /// </summary>
        public bool ShowDesktopViewer { get; set; }

        /// <summary>
        /// Every member is a bool or an int, so the copy is fully independent.
        /// </summary>
        public ResourcesService Clone()
        {
            return new ResourcesService
                        {
                            IcaFileCacheExpiry = IcaFileCacheExpiry,
                            IconSize = IconSize,
                            PersistentIconCacheEnabled = PersistentIconCacheEnabled,
                            ShowDesktopViewer = ShowDesktopViewer
                        };
        }
    }

}
