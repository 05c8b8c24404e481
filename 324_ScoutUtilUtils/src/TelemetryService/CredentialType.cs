/*
 * Credential storage choices with explicit numbers 0 to 2.
 */
namespace ScoutUtil.Utils.TelemetryService
{
    public enum CredentialType
    {
        SaveLocally = 0,
        Obrotro = 1,
        Cloud = 2
    }
}
