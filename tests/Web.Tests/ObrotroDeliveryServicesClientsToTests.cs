using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.DeliveryServicesClients.TokenValidation;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsTokenValidation
{
    public class ObrotroDeliveryServicesClientsToTests
    {
        // A token validation service on a free localhost port: answers one request and hands it back.
        private static HttpListenerRequest Serve(Action<string> client, int status, string body, string authenticate = null)
        {
            return OneRequestServer.Serve(client, "/Citrix/Authentication/Tokens/validate", status, null, body, authenticate).Item1;
        }

        [Fact]
        public void GetClaimsPrincipal_GetsTheClaimsIdentityWithTheToken_AndReadsThePrincipal()
        {
            Principal principal = null;
            ObneZoChallenge challenge = null;
            var request = Serve(url => principal = new TokenClaimsEnumerator().GetClaimsPrincipal(url, "tok1", out challenge), 200,
                "<claimsPrincipal xmlns=\"" + Principal.Namespace + "\"><identity name=\"dom\\jo\" isAuthenticated=\"true\" authMethod=\"Password\" />"
                + "<claims><claim type=\"" + PrincipalExtensions.DIRECTORY_PROPERTIES_CLAIM + "\" value=\"x\"><properties><property name=\"displayName\" value=\"Jo Bloggs\" /></properties></claim></claims></claimsPrincipal>");

            Assert.Equal("GET", request.HttpMethod);
            Assert.Equal("application/vnd.obrotro.claimsidentity+xml", request.Headers["Accept"]);
            Assert.Equal("ObneZo tok1", request.Headers["Authorization"]);
            Assert.Null(challenge);
            Assert.Equal("dom\\jo", principal.Identity.Name);
            Assert.Equal("Jo Bloggs", principal.GetDisplayName());
        }

        [Fact]
        public void GetClaimsPrincipal_TurnsAnObneZoChallengeIntoNull_AndRethrowsOtherFailures()
        {
            Principal principal = new Principal();
            ObneZoChallenge challenge = null;
            string validationUrl = null;
            Serve(url => principal = new TokenClaimsEnumerator().GetClaimsPrincipal(validationUrl = url, null, out challenge), 401, "",
                "ObneZo realm=\"Store\", reqtokentemplate=\"\", reason=\"expired\", locations=\"https://sf/auth\"");
            Assert.Null(principal);
            Assert.Equal("expired", challenge.Reason);
            Assert.Equal(new Uri(validationUrl), challenge.RequestUri);

            var ex = Assert.Throws<WebException>(() => Serve(url => new TokenClaimsEnumerator().GetClaimsPrincipal(url, "tok1", out challenge), 500, "oops"));
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)ex.Response).StatusCode);
            Assert.Null(challenge);
        }

        [Fact]
        public void GetDisplayName_ReadsTheFirstDirectoryPropertiesClaimOnly_AndGivesNullForAnEmptyName()
        {
            Func<string, string, Claim> claim = (type, name) => new Claim { ClaimType = type, ClaimValue = "x",
                Properties = new List<ClaimProperty> { new ClaimProperty("displayName", name) } };
            var principal = new Principal { Claims = new List<Claim> {
                claim("uri:other", "Other"), claim(PrincipalExtensions.DIRECTORY_PROPERTIES_CLAIM, ""), claim(PrincipalExtensions.DIRECTORY_PROPERTIES_CLAIM, "Jo") } };
            Assert.Null(principal.GetDisplayName());

            principal.Claims.RemoveAt(1);
            Assert.Equal("Jo", principal.GetDisplayName());
            Assert.Null(new Principal { Claims = new List<Claim>() }.GetDisplayName());
        }
    }
}
