using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Win32;
using Obrotro.Authentication.UserCredentialServices;
using Obrotro.Authentication.UserCredentialServices.RegistryWrapper;
using Xunit;

namespace Authentication.Tests.UserCredentialServices
{
    /// <summary>
    /// Group policy reading and server choice of part 004, on a registry key of the test's own
    /// (Configuration.ChangeBaseKey) in place of HKEY_LOCAL_MACHINE.
    /// </summary>
    public class ConfigurationTests : IDisposable
    {
        private readonly string _root = @"Software\ObrotroTests\UserCredentialServices\" + Guid.NewGuid().ToString("N");

        public ConfigurationTests()
        {
            Configuration.ChangeBaseKey(new RegistryKeyWrap(Registry.CurrentUser.CreateSubKey(_root)));
        }

        public void Dispose()
        {
            Configuration.ChangeBaseKey(null);
            Registry.CurrentUser.DeleteSubKeyTree(_root, false);
        }

        private void SetPolicy(string subKey, params object[] namesAndValues)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(_root + @"\" + subKey))
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    key.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
                }
            }
        }

        [Fact]
        public void PickFaultsWithNetworkErrorWhenNoConfiguredServerAnswers()
        {
            SetPolicy(Configuration.RegistryKeyAddresses, "Address1", "127.0.0.1:1", "Address2", "127.0.0.1:2");

            var fault = Assert.Throws<FaultException<FederatedAuthenticationServerFault>>(() => FederatedAuthenticationServer.Pick("user@example.com"));

            Assert.Equal((int)FederatedAuthenticationServerFault.ReasonCode.NetworkError, fault.Detail.Reason);
            Assert.Equal("Could not contact any Federated Authentication Servers", fault.Detail.Details);
        }

        [Fact]
        public void WithoutAddressesKeyListingFaultsWithNetworkError()
        {
            var fault = Assert.Throws<FaultException<FederatedAuthenticationServerFault>>(() => FederatedAuthenticationServer.List());

            Assert.Equal((int)FederatedAuthenticationServerFault.ReasonCode.NetworkError, fault.Detail.Reason);
            Assert.StartsWith("No User Credential Service configured.", fault.Detail.Details);
        }

        [Fact]
        public void AddressValuesMapToZeroBasedServerIndexes()
        {
            SetPolicy(Configuration.RegistryKeyAddresses,
                      "Address1", "fas1.example", "address3", "FAS3.example:8080", "Address0", "dropped.example",
                      "Address2", "  ", "MaxAddresses", "4", "Other", "ignored.example");

            var servers = new Dictionary<int, string>();
            foreach (var server in FederatedAuthenticationServer.List())
            {
                servers.Add(server.Index, server.Address);
            }

            Assert.Equal(new Dictionary<int, string> { { 0, "fas1.example" }, { 2, "FAS3.example:8080" } }, servers);
            Assert.Equal(2, FederatedAuthenticationServer.Get("fas3.EXAMPLE:8080").Index);
            Assert.Null(FederatedAuthenticationServer.Get("fas9.example"));
        }

        [Fact]
        public void AddressThatIsNoHostNameIsRejected()
        {
            SetPolicy(Configuration.RegistryKeyAddresses, "Address1", "bad host");

            Assert.Throws<ArgumentException>(() => FederatedAuthenticationServer.List());
        }

        [Fact]
        public void PolicyValuesFallBackToTheirDefaults()
        {
            Assert.Equal("default", Configuration.GetDefaultRole());
            Assert.True(Configuration.IsAssertionPluginFeatureToggledOn());
            Assert.False(Configuration.IsCloudFeatureToggledOn());

            SetPolicy(Configuration.RegistryKey, Configuration.DefaultRoleValue, " ",
                      Configuration.AssertionPluginFeatureToggle, "yes", Configuration.CloudFeatureToggle, "yes");
            Assert.Equal("default", Configuration.GetDefaultRole());
            Assert.True(Configuration.IsAssertionPluginFeatureToggledOn());
            Assert.False(Configuration.IsCloudFeatureToggledOn());

            SetPolicy(Configuration.RegistryKey, Configuration.DefaultRoleValue, "kiosk",
                      Configuration.AssertionPluginFeatureToggle, "OFF", Configuration.CloudFeatureToggle, "On");
            Assert.Equal("kiosk", Configuration.GetDefaultRole());
            Assert.False(Configuration.IsAssertionPluginFeatureToggledOn());
            Assert.True(Configuration.IsCloudFeatureToggledOn());
        }
    }
}
