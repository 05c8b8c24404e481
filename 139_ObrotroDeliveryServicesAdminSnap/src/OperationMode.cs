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
        Unspecified
    }
}
