using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Web;
using System.Xml;
using CommonServiceLocator;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider;
using Obrotro.DeliveryServices.Authentication.Saml20.IdGenerator;
using Obrotro.DeliveryServices.Authentication.Saml20.Models;
using Obrotro.DeliveryServices.Authentication.Saml20.TokenHandler;
using Xunit;

namespace Authentication.Tests
{
    [Collection("DeliveryServicesConfiguration")]
    public class Saml20ManagerTests : IDisposable
    {
        private sealed class FactoryLocator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key) =>
                key == "default" ? new DefaultSecurityTokenHandlerFactory() : null;

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
        }

        public Saml20ManagerTests() => ServiceLocator.SetLocatorProvider(() => new FactoryLocator());

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);

        private static SamlSettings Settings(X509Certificate2 signing) => new SamlSettings
        {
            IdentityProvider = new IdentityProviderSettings
            {
                SingleSignOnService = new Service { Binding = Service.RedirectBinding, RedirectAddress = new Uri("https://idp.example.test/sso") },
                SigningCertificates = new Dictionary<string, string>()
            },
            ServiceProvider = new ServiceProviderSettings
            {
                Uri = new Uri("https://sp.example.test/"),
                SecurityTokenHandlerFactoryName = "default",
                EncryptionCertificates = new EncryptionCertificates(),
                RequestSigning = new RequestSigningSettings { Enabled = signing != null, SigningCertificate = signing, Algorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" }
            }
        };

        [Fact]
        public void SignedAuthenticationRequest_CarriesAValidSignatureAfterTheIssuer()
        {
            var cert = Security.TestCertificates.Create();
            var manager = new SamlManager(Settings(cert), new DefaultSamlIdGenerator());

            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(manager.CreateSamlAuthenticationRequest());

            var signature = (XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            Assert.Equal("Issuer", signature.PreviousSibling.LocalName);
            var signed = new SignedXml(doc);
            signed.LoadXml(signature);
            Assert.True(signed.CheckSignature(cert, true));
        }

        [Fact]
        public void RedirectUri_CarriesTheDeflatedRequestAndRelayState()
        {
            var manager = new SamlManager(Settings(null), new DefaultSamlIdGenerator());

            var uri = manager.CreateSamlAuthenticationRequestRedirectUri("a b");

            NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
            Assert.Equal("a b", query["RelayState"]);
            Assert.Contains("<Issuer xmlns='urn:oasis:names:tc:SAML:2.0:assertion'>https://sp.example.test/</Issuer>", Convert.FromBase64String(query["SAMLRequest"]).Decompress());
        }

        [Fact]
        public void PostPage_PostsTheRequestAndRelayStateToTheIdentityProvider()
        {
            var settings = Settings(null);
            settings.IdentityProvider.SingleSignOnService = new Service { Binding = Service.PostBinding, PostAddress = new Uri("https://idp.example.test/post") };

            string page = new SamlManager(settings, new DefaultSamlIdGenerator()).GetSamlRequestPostPage("rs");

            Assert.Contains("<form action=\"https://idp.example.test/post\" method=\"post\">", page);
            Assert.Contains("name=\"RelayState\" value=\"rs\"", page);
            string request = page.Split(new[] { "name=\"SAMLRequest\" value=\"" }, StringSplitOptions.None)[1].Split('"')[0].FromBase64();
            Assert.Contains("Destination='https://idp.example.test/post'", request);
        }

        [Fact]
        public void RejectedResponse_IsLoggedAndRefused_FromTheQueryAndFromWebViewData()
        {
            const string Rejected = "<samlp:Response xmlns:samlp='urn:oasis:names:tc:SAML:2.0:protocol'><samlp:Status><samlp:StatusCode Value='urn:oasis:names:tc:SAML:2.0:status:Requester'/></samlp:Status></samlp:Response>";
            var manager = new SamlManager(Settings(null), new DefaultSamlIdGenerator());
            var get = new Request("GET", new NameValueCollection { { "SAMLResponse", Convert.ToBase64String(Rejected.Compress()) } });
            string packed = new SamlWebViewResult { SamlResponse = "SAMLResponse" + Rejected.ToBase64() }.ToWebViewResult();

            string log = Logged(() =>
            {
                Assert.Null(manager.ProcessResponse(get));
                Assert.Null(manager.ProcessPackedSamlData(packed));
            });

            Assert.Equal(2, log.Split(new[] { "[1263:2] Identity Provider rejected request. Status urn:oasis:names:tc:SAML:2.0:status:Requester." }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void Response_IsRefusedWhenArtifactResolutionIsRequiredOrTheVerbIsWrong()
        {
            var settings = Settings(null);
            settings.ServiceProvider.RequireArtifactResolution = true;
            var manager = new SamlManager(settings, new DefaultSamlIdGenerator());

            Assert.Contains("[1263:5]", Logged(() => Assert.Null(manager.ProcessSamlResponse("PHg+", false))));
            var error = Assert.Throws<ArgumentOutOfRangeException>(() => manager.ProcessResponse(new Request("PUT", new NameValueCollection())));
            Assert.Contains("Invalid HTTP verb \"PUT\"", error.Message);
        }

        private static string Logged(Action action)
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try
            {
                action();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            return writer.ToString();
        }

        private sealed class Request : HttpRequestBase
        {
            private readonly string method;
            private readonly NameValueCollection query;

            public Request(string method, NameValueCollection query)
            {
                this.method = method;
                this.query = query;
            }

            public override string HttpMethod => method;

            public override NameValueCollection QueryString => query;
        }
    }
}
