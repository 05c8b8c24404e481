using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.HttpBasicAuthenticationExtension;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Types;
using Xunit;

namespace AdminConsole.Tests.HttpBasic
{
    /// <summary>IoC is static, so these run in the same non-parallel collection as the other IoC tests.</summary>
    [Collection("AdminUtil statics")]
    public class HttpBasicExtensionTests : IDisposable
    {
        /// <summary>The console's Windows feature BL, as the snap-in registers it; HttpBasicFeature keeps the first one it resolves.</summary>
        class Features : IWindowsFeatureBL
        {
            public bool Installed;
            public List<string> Asked = new List<string>();
            public bool IsFeatureInstalled(string featureName) { Asked.Add(featureName); return Installed; }
            public FeatureOperationResult AddFeature(string featureName) { Asked.Add("add " + featureName); return new FeatureOperationResult { Success = true }; }
            public FeatureOperationResult RemoveFeature(string featureName) { throw new NotSupportedException(); }
        }

        static readonly Features features = new Features();
        readonly EventAggregator events = new EventAggregator();

        public HttpBasicExtensionTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<IWindowsFeatureBL>(features);
            IoC.RegisterInstance<IEventAggregator>(events);
        }

        public void Dispose() { IoC.SetContainer(null); }

        static AuthenticationProtocol Protocol(string id, bool enabled)
        {
            return new AuthenticationProtocol { FeatureClassId = id, Enabled = enabled };
        }

        // The console finds the extension in its assembly by the attribute, keeps it for the Authentication service,
        // and shows a warning only while the first HTTP Basic protocol is enabled and the server role is missing.
        [Fact]
        public void ConsoleLoadsTheExtensionAndWarnsWhenTheServerRoleIsMissing()
        {
            var extension = new AssemblyHelper()
                .GetAttributedObjectsFromAssembly<AdminConsoleExtensionAttribute, AdminConsoleExtensionBase>(typeof(HttpBasicExtension).Assembly.Location, null)
                .OfType<HttpBasicExtension>().Single();
            extension.InitializeExtension();
            Assert.Equal("Authentication", extension.ServiceName);
            Assert.Same(events, extension.EventAggregator);

            var enabled = Protocol(HttpBasicFeature.FeatureId.ToUpperInvariant(), true);
            extension.AuthenticationSiteSummary = new AuthenticationSiteSummary { Protocols = new List<AuthenticationProtocol> { Protocol("other", true), enabled } };
            features.Installed = false;
            var warning = extension.GetStatusMessages().Single();
            Assert.Equal(StatusType.Warning, warning.StatusType);
            Assert.Contains("Web-Basic-Auth", warning.Text);

            features.Installed = true;
            Assert.Empty(extension.GetStatusMessages());

            features.Asked.Clear();
            features.Installed = false;
            extension.AuthenticationSiteSummary.Protocols.Insert(0, Protocol(HttpBasicFeature.FeatureId, false));
            Assert.Empty(extension.GetStatusMessages());
            extension.AuthenticationSiteSummary.Protocols = null;
            Assert.Empty(extension.GetStatusMessages());
            Assert.Empty(features.Asked);
            Assert.Equal(extension.FeatureClassId, HttpBasicFeature.FeatureId);
        }

        // The package reader makes the localizer from its type name; EnableServerRole adds the role it checks.
        [Fact]
        public void LocalizerAndServerRoleNameTheSameResources()
        {
            var localizer = (IAuthenticationLocalizer)Activator.CreateInstance(Type.GetType(typeof(HttpBasicLocalizer).AssemblyQualifiedName));
            Assert.Contains("Web-Basic-Auth", localizer.GetResource("WindowsServerRoleNotDeployed", CultureInfo.InvariantCulture));
            Assert.Null(localizer.GetResource("NoSuchKey", CultureInfo.InvariantCulture));

            features.Asked.Clear();
            Assert.True(HttpBasicFeature.EnableServerRole().Success);
            Assert.Equal(new[] { "add Web-Basic-Auth" }, features.Asked);
        }
    }
}
