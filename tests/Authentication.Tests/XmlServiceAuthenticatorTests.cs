namespace Authentication.Tests.XmlServiceAuthentication
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Authentication.XmlServiceAuthenticator;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Mvc.PeriodicTasks;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WING;
    using Xunit;

    // The XML service authenticator (027) as the web application runs it: its startup module registers it and the
    // farm health checker; sign-ins go to the farm's XML service, here an in-process one on a free loopback port.
    [Collection("DeliveryServicesConfiguration")]
    public sealed class XmlServiceAuthenticatorTests : IDisposable
    {
        private const string Head = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><!DOCTYPE NFuseProtocol SYSTEM \"NFuse.dtd\"><NFuseProtocol version=\"5.4\">";
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-xmlauth-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private string validation;

        public XmlServiceAuthenticatorTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();

            // Each farm name is its own source (MpsSourcesFactory caches sources by farm name), so every test has its own.
            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\"><sectionGroup name=\"wing\">" +
                "<section name=\"farmsets\" type=\"" + typeof(Obrotro.DeliveryServices.Configuration.WING.Farms.FarmsetsSectionHandler).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></sectionGroup></configSections><obrotro.deliveryservices><wing><farmsets><farmset name=\"Default\">" +
                "<add name=\"Farm1\" value=\"127.0.0.1,Name=Farm" + port + ",XMLPort=" + port + ",Transport=HTTP\" />" +
                "<add name=\"ServerCommunicationAttempts\" value=\"1\" /><add name=\"CommunicationTimeout\" value=\"5\" /><add name=\"ConnectionTimeout\" value=\"5\" />" +
                "</farmset></farmsets></wing></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
            listener.Close();
        }

        private void Serve()
        {
            try
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    string request;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        request = reader.ReadToEnd();
                    }
                    lock (requests) requests.Add(request);
                    var answer = request.Contains("<RequestCapabilities")
                        ? "<ResponseCapabilities><CapabilityId>separate-credentials-validation</CapabilityId><CapabilityId>user-identity</CapabilityId></ResponseCapabilities>"
                        : validation;
                    var body = Encoding.UTF8.GetBytes(Head + answer + "</NFuseProtocol>");
                    context.Response.ContentType = "text/xml";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        private static IExplicitAuthenticator StartAuthenticator()
        {
            FreshWindsorLocator.Initialize();
            new Startup().RegisterComponents();
            return ServiceLocation.GetInstance<IExplicitAuthenticator>(Startup.XmlServiceAuthenticatorName);
        }

        [Fact]
        public void StartupModuleRegistersTheAuthenticatorThatValidatesAtTheFarm()
        {
            validation = "<ResponseValidateCredentials><DaysUntilPasswordExpiry>5</DaysUntilPasswordExpiry><ShowPasswordExpiryWarning>true</ShowPasswordExpiryWarning>" +
                "<UserIdentityInfo><ID type=\"SID\">S-1-5-21-1</ID><ID type=\"SID\">S-1-5-21-513</ID></UserIdentityInfo></ResponseValidateCredentials>";
            var authenticator = StartAuthenticator();

            var result = authenticator.Authenticate(new UserInfo { UserIdentity = @"CORP\alice", Password = "secret" }, true);

            Assert.Equal(AuthenticationStatus.Success, result.AuthenticationStatus);
            Assert.Equal("S-1-5-21-1", result.UserInfo.UserSecurityIdentifier);
            Assert.Equal(new[] { "S-1-5-21-513" }, result.UserInfo.Groups);
            Assert.Equal(5, result.PasswordInfo.PasswordExpiryWarning.DaysUntilExpiry);
            Assert.Contains(requests, request => request.Contains("<RequestValidateCredentials>") && request.Contains("alice"));
            var checker = ServiceLocation.GetInstance<IPeriodicTask>(Startup.FarmHealthChecker);
            Assert.IsType<FarmHealthChecker>(checker);
        }

        [Fact]
        public void FarmRefusalGivesItsReason()
        {
            validation = "<ResponseValidateCredentials><ErrorId>account-locked-out</ErrorId></ResponseValidateCredentials>";
            var authenticator = StartAuthenticator();

            var result = authenticator.Authenticate(new UserInfo { UserIdentity = "alice@example.test", Password = "wrong" }, false);

            Assert.Equal(AuthenticationStatus.FailedAccountLockedOut, result.AuthenticationStatus);
        }

        [Fact]
        public void ChangePasswordWithAWrongOldPasswordKeepsTheOldOne()
        {
            var authenticator = StartAuthenticator();

            var result = authenticator.ChangePassword(new UserInfo { UserIdentity = @"CORP\alice", Password = "secret", PasswordExpired = true }, "other", "new");

            Assert.Equal(ChangePasswordStatus.OldInvalid, result.ChangePasswordStatus);
            Assert.Equal("other", result.UserInfo.Password);
            Assert.True(result.UserInfo.PasswordExpired);
        }

        [Fact]
        public void MissingFarmsetIsAConfigurationErrorAndLeavesNoFarmsToCheck()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            ConfigurationUtil.ReadConfigurationFromFile(file.Replace("ds-xmlauth-", "ds-none-"));
            FreshWindsorLocator.Initialize();
            new Startup().RegisterComponents();

            Assert.ThrowsAny<ConfigurationErrorsException>(() => new XmlServiceAuthenticator());
            Assert.False(ServiceLocation.GetInstance<IPeriodicTask>(Startup.FarmHealthChecker).Enabled);
        }
    }
}
