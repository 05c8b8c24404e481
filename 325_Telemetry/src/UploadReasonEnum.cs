namespace Telemetry
{
    /// <summary>
    /// Upload trigger codes: manual, scheduled or event; None is 0.
    /// </summary>
    public enum UploadReasonEnum
    {
        None = 0,
        Manual = 1,
        Scheduled = 2,
        Event = 3
    }
}
