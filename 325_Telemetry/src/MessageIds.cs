/*
 * Integer identifiers for logged outcomes of listener exits, package upload and writing, and token
 * retrieval, numbered 1001 through 1009.
 */
namespace Telemetry
{
    public enum MessageIds
    {
        AotListenerAbnormalExit = 1001,
        AotListenerForcedExit = 1002,
        CeipPackageUploadedToCis = 1003,
        PackageUploadedToCis = 1004,
        PackageWrittenTo = 1005,
        PackageRequestedMessage = 1006,
        UploadToCISException = 1007,
        WriteToLocalDiskException = 1008,
        GetTokenFromCISException = 1009
    }
}
