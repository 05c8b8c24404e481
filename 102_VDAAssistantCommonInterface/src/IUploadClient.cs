/*
 * Upload runner contract: Run returns a bool, alongside message, log path, flag and byte count
 * properties.
 */
namespace VDAAssistant.CommonInterface
{
    public interface IUploadClient
    {
        string Message { get; set; }

        string LogPath { get; set; }

        int FinishedFlag { get; set; }

        long FinshedBytes { get; set; }

        long TotalBytes { get; set; }

        bool Run();
    }
}
