/*
 * Names three credential states for call-home uploads: valid, invalid or incomplete.
 */
namespace TelemetryModule.Commands
{
	public enum ObrotroCallHomeUploadCredentialsStatus
	{
		Valid,
		Invalid,
		Incomplete
	}
}
