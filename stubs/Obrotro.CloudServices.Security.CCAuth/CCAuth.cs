// Stand-in for the service-key signing of the cloud services' Obrotro.CloudServices.Security.CCAuth
// assembly (not in the repository), written from its callers in the cloud HTTP clients (126).
// A service key here is "<claims>.<signature>": the claims (service name, instance id, method, URI,
// time in Unix seconds) as JSON, and an RSA SHA-256 signature of them, both base64url without
// padding so that the key stays one token in a "CWSAuth service=<key>" header.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Obrotro.CloudServices.Security.CCAuth.Cryptography;
using Obrotro.CloudServices.Security.CCAuth.Net;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// The identity that signs: the service name and, for an instance-specific service, its instance id.
    /// </summary>
    public class CCAuthOptions
    {
        public string ServiceName { get; set; }

        public string ServiceInstanceId { get; set; }
    }

    public class CCAuthHandleOptions
    {
        public CCAuthOptions ConfigurationOptions { get; set; }

        public RSASigner Signer { get; set; }
    }

    /// <summary>
    /// Creates service keys for requests, signed with the options' signer.
    /// </summary>
    public class CCAuthHandle : IDisposable
    {
        private readonly CCAuthHandleOptions options;

        public CCAuthHandle(CCAuthHandleOptions options)
        {
            if (options == null || options.ConfigurationOptions == null || options.Signer == null)
            {
                throw new ArgumentNullException("options");
            }

            if (string.IsNullOrEmpty(options.ConfigurationOptions.ServiceName))
            {
                throw new ArgumentException("A service name is required.", "options");
            }

            this.options = options;
        }

        public string CreateServiceKey(RequestMessage request)
        {
            if (request == null || string.IsNullOrEmpty(request.Uri))
            {
                throw new ArgumentException("The request has no URI.", "request");
            }

            var claims = string.Format(
                CultureInfo.InvariantCulture,
                "{{\"svc\":\"{0}\",\"inst\":\"{1}\",\"method\":\"{2}\",\"uri\":\"{3}\",\"iat\":{4}}}",
                Escape(options.ConfigurationOptions.ServiceName),
                Escape(options.ConfigurationOptions.ServiceInstanceId ?? string.Empty),
                request.Method == RequestMethod.HttpGet ? "GET" : request.Method.ToString().Substring(4).ToUpperInvariant(),
                Escape(request.Uri),
                (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            var claimBytes = Encoding.UTF8.GetBytes(claims);
            return Base64Url(claimBytes) + "." + Base64Url(options.Signer.Sign(claimBytes));
        }

        public void Dispose()
        {
        }

        internal static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    public enum RequestMethod
    {
        HttpGet,
        HttpPost,
        HttpPut,
        HttpDelete
    }

    /// <summary>
    /// The request that a service key is made for.
    /// </summary>
    public class RequestMessage : IDisposable
    {
        public RequestMethod Method { get; set; }

        public string Uri { get; set; }

        public void Dispose()
        {
        }
    }
}

namespace Obrotro.CloudServices.Security.CCAuth.Cryptography
{
    /// <summary>
    /// Signs with an RSA private key given in the .NET XML key form (RSA.ToXmlString(true)).
    /// </summary>
    public class RSASigner : IDisposable
    {
        private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

        public RSASigner(string privateKey)
        {
            if (string.IsNullOrEmpty(privateKey))
            {
                throw new ArgumentNullException("privateKey");
            }

            rsa.FromXmlString(privateKey);
        }

        public byte[] Sign(byte[] data)
        {
            return rsa.SignData(data, CryptoConfig.MapNameToOID("SHA256"));
        }

        public void Dispose()
        {
            rsa.Dispose();
        }
    }
}
