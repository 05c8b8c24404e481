using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Xunit;

namespace AdminConsole.Tests.AdminAuthInterfaces
{
    /// <summary>Stands for the admin console's authentication business layer: answers GetProtocols from a queue and records what it is asked to change.</summary>
    public sealed class RecordingAuthenticationBL : IAuthenticationBL
    {
        public readonly Queue<IList<AuthenticationProtocol>> ProtocolReads = new Queue<IList<AuthenticationProtocol>>();
        public IList<Package> UpdatedPackages;
        public IList<AuthenticationProtocol> PackagesAskedFor;
        public readonly List<Tuple<IISSiteDetails, IList<string>, bool>> EnabledUpdates = new List<Tuple<IISSiteDetails, IList<string>, bool>>();
        public readonly List<Tuple<IISSiteDetails, IList<Package>>> Deployments = new List<Tuple<IISSiteDetails, IList<Package>>>();

        public IList<AuthenticationProtocol> GetProtocols(IISSiteDetails iisSiteDetails) { return ProtocolReads.Dequeue(); }
        public IList<Package> GetUpdatedPackages(IList<AuthenticationProtocol> protocols) { PackagesAskedFor = protocols; return UpdatedPackages; }
        public void UpdateProtocolsEnabled(IISSiteDetails iisSiteDetails, IList<string> protocolChoices, bool enabled) { EnabledUpdates.Add(Tuple.Create(iisSiteDetails, protocolChoices, enabled)); }
        public void UpdateDeployedProtocols(IISSiteDetails iisSiteDetails, IList<Package> updatedPackages) { Deployments.Add(Tuple.Create(iisSiteDetails, updatedPackages)); }

        public AuthenticationSiteSummary GetSummary(long siteId, string virtualPath) { throw new NotSupportedException(); }
        public IList<AuthenticationSiteSummary> GetSummaries() { throw new NotSupportedException(); }
        public AuthenticationService GetAuthServiceObject(long siteId, string virtualPath) { throw new NotSupportedException(); }
        public void CreateSite(CreateAuthenticationSiteInfo createAuthenticationSiteInfo) { throw new NotSupportedException(); }
        public void RemoveService(IISSiteDetails iisSiteDetails) { throw new NotSupportedException(); }
        public IList<Package> GetPackages() { throw new NotSupportedException(); }
        public IList<Package> GetUpdatedPackages(IISSiteDetails iisSiteDetails) { throw new NotSupportedException(); }
        public void UpdateTokenValidationServicesForAppController(IISSiteDetails iisSiteDetails, IList<Farmset> farmsets) { throw new NotSupportedException(); }
        public void RemoveRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string relyingPartyId, string certificateId) { throw new NotSupportedException(); }
        public void InstallXMLServiceAuth(AuthenticationService authServices, Farms farm) { throw new NotSupportedException(); }
        public void ExportSAMLEncryptionCertificate(AuthenticationService authService, string filePath) { throw new NotSupportedException(); }
        public void ExportSAMLSigningCertificate(AuthenticationService authService, string filePath) { throw new NotSupportedException(); }
    }

    /// <summary>IoC is static, so these run in the same non-parallel collection as the other IoC tests.</summary>
    [Collection("AdminUtil statics")]
    public class AGPassthroughTests : IDisposable
    {
        private static readonly string UpperId = AGPassthrough.FeatureClassId.ToUpperInvariant();
        private readonly IISSiteDetails site = new IISSiteDetails { Id = 1, VirtualPath = "/Citrix/Auth" };
        private readonly RecordingAuthenticationBL bl = new RecordingAuthenticationBL();

        public AGPassthroughTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<IAuthenticationBL>(bl);
        }

        public void Dispose() { IoC.SetContainer(null); }

        private static AuthenticationProtocol Protocol(string featureClassId, string choice, bool enabled)
        {
            return new AuthenticationProtocol { FeatureClassId = featureClassId, ProtocolChoice = choice, Enabled = enabled };
        }

        private static AuthenticationProtocol Other() { return Protocol("11111111-0000-0000-0000-000000000000", "ExplicitForms", true); }

        [Fact]
        public void IsDeployedAndEnabledNeedsTheSitesFirstMatchingProtocolEnabled()
        {
            bl.ProtocolReads.Enqueue(new List<AuthenticationProtocol> { Other(), Protocol(UpperId, "CitrixAGBasic", true) });
            bl.ProtocolReads.Enqueue(new List<AuthenticationProtocol> { Protocol(UpperId, "CitrixAGBasic", false), Protocol(UpperId, "Copy", true) });
            bl.ProtocolReads.Enqueue(new List<AuthenticationProtocol> { Other() });
            bl.ProtocolReads.Enqueue(null);

            Assert.True(AGPassthrough.IsDeployedAndEnabled(site));
            Assert.False(AGPassthrough.IsDeployedAndEnabled(site));
            Assert.False(AGPassthrough.IsDeployedAndEnabled(site));
            Assert.False(AGPassthrough.IsDeployedAndEnabled(site));
        }

        [Fact]
        public void MissingArgumentsThrowBeforeTheServerIsAsked()
        {
            Assert.Throws<ArgumentNullException>(() => AuthenticationProtocolHelper.IsDeployedAndEnabled(site, ""));
            Assert.Throws<ArgumentNullException>(() => AuthenticationProtocolHelper.EnsureIsDeployedAndEnabled(new AuthenticationSiteSummary(), null));
            Assert.Throws<ArgumentNullException>(() => AGPassthrough.EnsureDeployedAndEnabled(null));
            Assert.Empty(bl.ProtocolReads);
        }

        [Fact]
        public void EnsureEnablesOnlyTheDisabledDeployedProtocol()
        {
            var summaryEntry = Protocol(AGPassthrough.FeatureClassId, "CitrixAGBasic", true);
            var summary = new AuthenticationSiteSummary { IISSiteDetails = site, Protocols = { Other(), summaryEntry } };
            bl.ProtocolReads.Enqueue(new List<AuthenticationProtocol> { Other(), Protocol(UpperId, "CitrixAGBasic", false) });

            AGPassthrough.EnsureDeployedAndEnabled(summary);

            var update = Assert.Single(bl.EnabledUpdates);
            Assert.Same(site, update.Item1);
            Assert.Equal(new[] { "CitrixAGBasic" }, update.Item2);
            Assert.True(update.Item3);
            Assert.True(summaryEntry.Enabled);
            Assert.Empty(bl.Deployments);
        }

        [Fact]
        public void EnsureAddsAnEnabledServerProtocolToTheSummaryWithoutChangingTheServer()
        {
            var serverProtocol = Protocol(UpperId, "CitrixAGBasic", true);
            var summary = new AuthenticationSiteSummary { IISSiteDetails = site, Protocols = { Other() } };
            bl.ProtocolReads.Enqueue(new List<AuthenticationProtocol> { Other(), serverProtocol });

            AGPassthrough.EnsureDeployedAndEnabled(summary);

            Assert.Same(serverProtocol, summary.Protocols.Last());
            Assert.Empty(bl.EnabledUpdates);
            Assert.Empty(bl.Deployments);
        }

        [Fact]
        public void EnsureDeploysTheSelectedPackageWhenTheProtocolIsMissing()
        {
            var before = new List<AuthenticationProtocol> { Other() };
            var agPackage = new AuthenticationPackage { FeatureClassId = UpperId };
            var packages = new List<Package> { new AuthenticationPackage { FeatureClassId = Other().FeatureClassId }, agPackage };
            var deployed = Protocol(AGPassthrough.FeatureClassId, "CitrixAGBasic", false);
            bl.ProtocolReads.Enqueue(before);
            bl.ProtocolReads.Enqueue(new List<AuthenticationProtocol> { Other(), deployed });
            bl.UpdatedPackages = packages;
            var summary = new AuthenticationSiteSummary { IISSiteDetails = site, Protocols = { Other() } };

            AGPassthrough.EnsureDeployedAndEnabled(summary);

            Assert.Same(before, bl.PackagesAskedFor);
            Assert.True(agPackage.IsSelected);
            Assert.False(((AuthenticationPackage)packages[0]).IsSelected);
            var deployment = Assert.Single(bl.Deployments);
            Assert.Same(site, deployment.Item1);
            Assert.Same(packages, deployment.Item2);
            Assert.Same(deployed, summary.Protocols.Last());
            Assert.True(deployed.Enabled);
            Assert.Empty(bl.EnabledUpdates);
        }

        [Fact]
        public void EnsureDeploysNothingWhenNoAuthenticationPackageBringsTheProtocol()
        {
            bl.ProtocolReads.Enqueue(new List<AuthenticationProtocol> { Other() });
            bl.UpdatedPackages = new List<Package> { new Package { FeatureClassId = AGPassthrough.FeatureClassId } };
            var summary = new AuthenticationSiteSummary { IISSiteDetails = site, Protocols = { Other() } };

            AGPassthrough.EnsureDeployedAndEnabled(summary);

            Assert.Empty(bl.Deployments);
            Assert.Single(summary.Protocols);
        }
    }
}
