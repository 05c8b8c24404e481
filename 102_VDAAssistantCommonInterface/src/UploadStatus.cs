/*
 * Upload state: Failure is -1, Working is 0 and Success is 1.
 */
namespace VDAAssistant.CommonInterface
{
    public enum UploadStatus
	{
		Failure = -1,
		Working = 0,
		Success = 1
	}
}
