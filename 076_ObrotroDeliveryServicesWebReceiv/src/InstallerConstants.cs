using System;

namespace Obrotro.DeliveryServices.WebReceiver.Cmdlets
{
    /// <summary>
    /// Values shared by the cmdlet: its noun and the Guid of the installer class it instantiates.
    /// </summary>
    public static class InstallerConstants
    {
        /** Noun for use with AddDSWebReceiver cmdlet **/ 
        public const string WebReceiverNoun = "DSWebReceiver";

        /// <summary>
        /// Guid of the installer.
        /// </summary>
        public static readonly Guid WebReceiverClassGuid = new Guid("{d1f86b08-6a5e-4552-b773-ff7a84edd904}");
    }
}
