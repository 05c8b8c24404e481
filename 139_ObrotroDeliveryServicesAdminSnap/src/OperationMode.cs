namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    /// <summary>
    /// Used both for the console as a whole and for each plug-in's own mode.
    /// </summary>
    public enum OperationMode
    {
        FirstUse,

        MultipleTenant,

        Anonymous,

        Full,

        MultipleIIS,

        /// <summary>No mode is stored for the console (the framework module answers an empty mode).</summary>
        Unspecified,

        /// <summary>A deployment with several XenApp services sites, which the console can't manage.</summary>
        XenAppMultiSite,

        /// <summary>A deployment side by side with RalveVan, which the console manages only while the back end reports this mode.</summary>
        XenAppRalveVanSideBySide,

        /// <summary>The back end is setting the site up (its PowerShell log is shown); the console waits for the setup to complete.</summary>
        PowerShellLogging,

        Disabled,

        /// <summary>A primary delivery-services deployment.</summary>
        DeliveryServices
    }
}
