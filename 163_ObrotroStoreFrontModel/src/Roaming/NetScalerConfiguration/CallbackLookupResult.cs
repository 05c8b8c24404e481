/*
 * The default value 0 is Success, not VerificationNotAttempted, which is -1.
 */
namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
  public enum CallbackLookupResult
  {
    VerificationNotAttempted = -1,
    Success = 0,
    CertificateTrustFailure = 10001,
    CallbackCommunicationFailed = 10002
  }
}
