/*
 * Five distinct integer codes, 0 through 4, with DoNotCompress as the zero default.
 */
namespace Telemetry
{
    public enum CompressionAction
    {
        DoNotCompress = 0,
        Compress = 1,
        AlreadyCompressed = 2,
        CreateSubpath = 3,
        CreateMultipleEntries = 4
    }
}
