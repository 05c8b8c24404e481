// Stand-in for IProtocolTransition of the suite's Obrotro.DeliveryServices.ProtocolTransition.Contract
// assembly (not in the repository): the transition that the WING access token converter resolves.
namespace Obrotro.DeliveryServices.ProtocolTransition.Contract
{
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;

    /// <summary>
    ///     Turns a user's certificate or UPN into a Windows identity.
    /// </summary>
    public interface IProtocolTransition
    {
        WindowsIdentity GetIdentity(X509Certificate2 certificate);

        WindowsIdentity GetIdentity(string upn);
    }
}
