using System.Web;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Kerberos
{
    /// <summary>
    /// Sign-on by principal name or by client certificate, with optional realm, domain hint and
    /// account name.
    /// </summary>
    public interface IKerberosAuthenticator
    {
        AuthenticationResult Authenticate(string userPrincipalName, string clientRealm = null);
        AuthenticationResult Authenticate(System.Security.Cryptography.X509Certificates.X509Certificate2 userCertificate, string domainHint = null, string accountName = null);
        AuthenticationResult Authenticate(HttpClientCertificate userCertificate, string domainHint = null, string accountName = null);
    }
}
