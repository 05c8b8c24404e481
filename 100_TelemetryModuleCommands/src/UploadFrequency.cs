/*
 * Upload frequency values, each equal to its interval in days.
 */
namespace TelemetryModule.Commands
{
	public enum UploadFrequency
	{
		Daily = 1,
		Weekly = 7
	}
}
