namespace Obrotro.StoreFront
{
    /// <summary>
    /// Event ids the cmdlets log their failures under (SDKCmdletBase.LogException's eventId); the
    /// cmdlets that pass numbers use 3 to 23.
    /// </summary>
    public static class LogEvent
    {
        public const short GenericException = 1;
        public const short ReadingConfigurationFailed = 2;
        public const short UpdatingConfigurationFailed = 4;
    }

    /// <summary>
    /// Categories the cmdlets log under (SDKCmdletBase.LogException's categoryId), the StoreFront
    /// administration category that the other cmdlets pass as 2852.
    /// </summary>
    public static class LogEventCategory
    {
        public const short Read = 2852;
    }

    public static class LogCategory
    {
        public const short Admin = 2852;
    }
}
