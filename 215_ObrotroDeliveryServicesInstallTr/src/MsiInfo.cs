namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    using System;

    /// <summary>
    /// Key information regarding a given Msi, used with upgrade process
    /// </summary>
    internal class MsiInfo
    {
        /// <summary>
        /// Gets or sets ProductCode.
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Gets or sets UpgradeCode.
        /// </summary>
        public string UpgradeCode { get; set; }

        /// <summary>
        /// Gets or sets Version.
        /// </summary>
        public Version Version { get; set; }
    }
}
