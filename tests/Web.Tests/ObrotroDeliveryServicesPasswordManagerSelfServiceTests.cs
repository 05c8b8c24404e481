using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.PasswordManager.Configuration.Model;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.StartupModule;
using Obrotro.DeliveryServices.PasswordManager.SoapClient;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.ServiceLocator;
using Xunit;

namespace Web.Tests.PasswordManagerSelfService
{
    /// <summary>
    /// Part 265: the password manager startup module registers the self-service account manager factory that the
    /// explicit forms resolve by name, and the wrapper drives the password manager's SOAP services.
    /// </summary>
    public sealed class PasswordManagerSelfServiceTests : IDisposable
    {
        private const string Ns = "http://www.obrotro.com/WSAuth_V1";

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
        }

        private static void Start(string section)
        {
            var file = Path.Combine(Path.GetTempPath(), "ds-pm-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"passwordManager\" type=\"" + typeof(PasswordManagerSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" + section + "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            FreshWindsorLocator.Initialize();
            var module = new PasswordManagerStartupModule();
            module.Initialize();
            module.PreRegisterComponents();
            module.RegisterComponents();
            module.PostRegisterComponents();
            File.Delete(file);
        }

        [Fact]
        public void StartupModuleRegistersTheNamedFactoryWithTheConfiguredPasswordManager()
        {
            Start("<passwordManager endpoint=\"https://pm.example/MPMService\" capability=\"policy\" />");

            var factory = ServiceLocation.GetInstanceOrDefault<ISelfServiceAccountManagerFactory>(
                PasswordManagerStartupModule.PasswordManagerSelfServiceAccountManagementFormFactoryName);

            Assert.IsType<SelfServiceAccountManagerFactory>(factory);
            Assert.False(factory.RequiresAuthenticatorSupport);
        }

        // Answers each SOAP request with the next of the given (status, body) pairs; records the request bodies.
        private static string Serve(StringBuilder requests, params Tuple<int, string>[] replies)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var prefix = "http://localhost:" + port + "/pm/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                foreach (var reply in replies)
                {
                    var context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        requests.Append(context.Request.Url.AbsolutePath).Append(' ').Append(reader.ReadToEnd());
                    }
                    var bytes = Encoding.UTF8.GetBytes(
                        "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                        reply.Item2 + "</soap:Body></soap:Envelope>");
                    context.Response.StatusCode = reply.Item1;
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.KeepAlive = false;
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return prefix;
        }

        [Fact]
        public void UnlockAsksTheQuestionsUntilTheServiceCompletesAuthentication()
        {
            var requests = new StringBuilder();
            var question = "<AuthQuestion xmlns=\"" + Ns + "\" versionId=\"v1\" questionCount=\"1\"><Question id=\"q1\"><Text langId=\"409\">Pet?</Text></Question></AuthQuestion>";
            var done = "<NextQuestionState xmlns=\"" + Ns + "\" authComplete=\"true\"><UKRData>ukr</UKRData></NextQuestionState>";
            var endpoint = Serve(requests,
                Tuple.Create(200, "<StartAuthenticateQBA2Response xmlns=\"" + Ns + "\"><StartAuthenticateQBA2Result>" + SecurityElement.Escape(question) + "</StartAuthenticateQBA2Result><authToken>tok</authToken></StartAuthenticateQBA2Response>"),
                Tuple.Create(200, "<AuthenticateQBA2Response xmlns=\"" + Ns + "\"><AuthenticateQBA2Result>" + SecurityElement.Escape(done) + "</AuthenticateQBA2Result><authToken>tok</authToken></AuthenticateQBA2Response>"),
                Tuple.Create(200, "<UnlockAccountResponse xmlns=\"" + Ns + "\" />"));
            var manager = new PasswordManagerWrapperFactory(new PasswordManagerSettings { PasswordManagerEndpoint = endpoint }).Create();
            manager.Task = SelfServiceAccountManagementTask.UnlockAccount;

            manager.ValidateUser("alice", "CORP");
            Assert.Equal("Pet?", manager.Question());
            manager.Answer("Rex");
            manager.UnlockAccount();

            Assert.True(manager.IsAuthenticated);
            var sent = requests.ToString();
            Assert.Contains("/pm/AuthSvc.asmx", sent);
            Assert.Contains("/pm/PwdResetSvc.asmx", sent);
            Assert.Contains("UnlockingService", sent);
        }

        [Fact]
        public void LockedOutFaultAndUnreachableServiceGiveTheirValidationStatuses()
        {
            var endpoint = Serve(new StringBuilder(),
                Tuple.Create(500, "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>UserLockedOut</faultstring></soap:Fault>"));
            var manager = new PasswordManagerWrapperFactory(new PasswordManagerSettings { PasswordManagerEndpoint = endpoint }).Create();
            manager.Task = SelfServiceAccountManagementTask.ResetPassword;

            Assert.Equal(AccountValidationResult.AccountValidationStatus.UserLockedOutOfSelfService,
                AccountValidationResult.ValidateUser(manager, "alice", "CORP").Status);

            var unreachable = new PasswordManagerWrapperFactory(new PasswordManagerSettings { PasswordManagerEndpoint = "http://localhost:1/pm" }).Create();
            unreachable.Task = SelfServiceAccountManagementTask.ResetPassword;
            Assert.Equal(AccountValidationResult.AccountValidationStatus.PasswordManagerCommsFailed,
                AccountValidationResult.ValidateUser(unreachable, "alice", "CORP").Status);
        }
    }
}
