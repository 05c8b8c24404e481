using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.ServiceModel;
using Obrotro.Authentication.UserCredentialServices;
using Obrotro.DeliveryServices.Authentication.Fas;
using Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces;
using Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider;
using Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Xunit;

namespace Authentication.Tests.FederatedAuthenticationService
{
    /// <summary>
    /// Part 177: the FAS logon data provider the web application's resources module registers,
    /// against a FAS server whose AssertIdentity the test answers.
    /// </summary>
    public class FasLogonDataProviderTests
    {
        private const string Upn = "user@example.com";

        private sealed class Server : FederatedAuthenticationServer
        {
            public Func<string> Answer;

            public override string AssertIdentity(string userPrincipalName, SecurityIdentifier sid, string userRole, string securityContext, string disposition, List<KeyValuePair<string, byte[]>> evidence)
            {
                return userPrincipalName == Upn ? Answer() : null;
            }
        }

        private sealed class Factory : IFasFactory
        {
            public Server Server = new Server();
            public string Asked;

            public FederatedAuthenticationServer Pick(string upn) { Asked = "pick " + upn; return Server; }

            public FederatedAuthenticationServer Get(string address) { Asked = "get " + address; return Server; }
        }

        private static ClaimsPrincipalBase Principal(params string[] typesAndValues)
        {
            var claims = new List<Claim>();
            for (var i = 0; i < typesAndValues.Length; i += 2)
                claims.Add(new Claim(null, typesAndValues[i], typesAndValues[i + 1], "string", "issuer", "issuer", null));
            return new ClaimsPrincipalBase(new GenericIdentity(Upn, "Forms"), claims);
        }

        private static readonly ClaimsPrincipalBase User = Principal(System.Security.Claims.ClaimTypes.Upn, Upn);

        [Fact]
        public void GetVdaLogonData_AssertsTheUpnOnTheServerOfTheFasClaim()
        {
            var factory = new Factory();
            factory.Server.Answer = () => "Acookie";

            var data = new FasLogonDataProvider(factory).GetVdaLogonData(
                Principal(System.Security.Claims.ClaimTypes.Upn, Upn, FasServerClaim.ClaimTypeName, "fas1.example.com"), null);

            Assert.Equal("get fas1.example.com", factory.Asked);
            Assert.Equal("Acookie", data.Data);
            Assert.Equal("ObneZoenticationAssertion", data.DataType);
            Assert.Equal(Upn, data.AccountInfo.Username);
            Assert.Equal("NT", data.AccountInfo.DomainType);
            Assert.True(VdaLogonData.IsValid(data));
        }

        [Fact]
        public void GetVdaLogonData_AsksForSignInAgainOnlyWhenTheServerRefusesTheIdentity()
        {
            var factory = new Factory();
            var provider = new FasLogonDataProvider(factory);
            Func<FederatedAuthenticationServerFault.ReasonCode, Func<string>> fault = reason => () =>
                throw new FaultException<FederatedAuthenticationServerFault>(new FederatedAuthenticationServerFault { Reason = (int)reason });

            factory.Server.Answer = fault(FederatedAuthenticationServerFault.ReasonCode.AccessDenied);
            Assert.Throws<FasEvidenceException>(() => provider.GetVdaLogonData(User, null));
            Assert.Equal("pick " + Upn, factory.Asked);

            factory.Server.Answer = fault(FederatedAuthenticationServerFault.ReasonCode.InvalidUserPrincipalName);
            Assert.Throws<FasEvidenceException>(() => provider.GetVdaLogonData(User, null));

            factory.Server.Answer = fault(FederatedAuthenticationServerFault.ReasonCode.TooBusy);
            var error = Assert.Throws<FasException>(() => provider.GetVdaLogonData(User, null));
            Assert.IsType<FaultException<FederatedAuthenticationServerFault>>(error.InnerException);
            Assert.Contains("unknown error", error.Message);
        }

        [Fact]
        public void GetVdaLogonData_FailsWithoutUpnServerOrLogonData()
        {
            var factory = new Factory();
            factory.Server.Answer = () => null;
            var provider = new FasLogonDataProvider(factory);

            Assert.Equal("User principal name not found.", Assert.Throws<FasException>(() => provider.GetVdaLogonData(Principal(), null)).Message);
            Assert.Contains("did not return logon data", Assert.Throws<FasException>(() => provider.GetVdaLogonData(User, null)).Message);

            factory.Server = null;
            Assert.StartsWith("Could not select", Assert.Throws<FasException>(() => provider.GetVdaLogonData(User, null)).Message);
        }
    }
}
