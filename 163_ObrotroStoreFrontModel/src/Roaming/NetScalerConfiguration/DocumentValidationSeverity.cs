/*
 * Message, Warning and Error are 0, 1 and 2, so comparing the numbers ranks severity.
 */
namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
	public enum DocumentValidationSeverity
	{
		Message,
		Warning,
		Error
	}
}
