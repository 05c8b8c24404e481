using System;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// Opens TLS client streams whose server certificate is checked by CertificateVerification.
    /// </summary>
    public static class SocketFactory
    {
        /// <summary>
        /// Runs the TLS handshake over the connected stream. A server certificate that fails
        /// verification ends the handshake with the ObrotroCertificateException that says why.
        /// </summary>
        public static Stream CreateSslSocket(Stream underlying, ConnectionModel connectionModel)
        {
            CertificateVerification verification = new CertificateVerification(connectionModel, null);
            Exception rejection = null;
            SslStream stream = new SslStream(underlying, false, (sender, certificate, chain, errors) =>
            {
                try
                {
                    X509Certificate2Collection presented = new X509Certificate2Collection();
                    if (chain != null)
                    {
                        foreach (X509ChainElement element in chain.ChainElements)
                        {
                            presented.Add(element.Certificate);
                        }
                    }
                    verification.VerifyReceivedCertificate(new X509Certificate2(certificate), presented, connectionModel.Commonname);
                    return true;
                }
                catch (Exception e)
                {
                    rejection = e;
                    return false;
                }
            });

            try
            {
                stream.AuthenticateAsClient(connectionModel.Commonname ?? string.Empty);
            }
            catch (AuthenticationException) when (rejection != null)
            {
                stream.Dispose();
                throw rejection;
            }
            return stream;
        }
    }
}
