namespace com.obrotro.wing.facadesupport
{
    /// <summary>
    /// Values of a client device that hasn't told its own.
    /// </summary>
    public static class DeviceInfoConst
    {
        /// <summary>The device id and client name until the client supplies them (a valid client name).</summary>
        public const string DEFAULT_NAME = "Unknown";
    }
}
