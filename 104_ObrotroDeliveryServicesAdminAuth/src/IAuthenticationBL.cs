/*
 * Declares the authentication operations that the protocol helper resolves through IoC. The helper
 * reads protocols with GetProtocols and enables an existing one with UpdateProtocolsEnabled. If
 * the protocol is absent, it selects a package from GetUpdatedPackages(protocols), deploys the
 * packages with UpdateDeployedProtocols, and then calls GetProtocols again.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces
{
    using System.Collections.Generic;

    using Model;

    using StoreFront.Model.Authentication;
    using StoreFront.Model.Store;

    using Wing.Model;

    using Utils.IIS;

    public interface IAuthenticationBL
    {
        AuthenticationSiteSummary GetSummary(long siteId, string virtualPath);
        IList<AuthenticationSiteSummary> GetSummaries();
        AuthenticationService GetAuthServiceObject(long siteId, string virtualPath);
        void CreateSite(CreateAuthenticationSiteInfo createAuthenticationSiteInfo);
        void RemoveService(IISSiteDetails iisSiteDetails);
        IList<Package> GetPackages();
        /// <summary>
        /// The helper calls this with a one-item list holding a protocol's ProtocolChoice and with
        /// enabled set to true.
        /// </summary>
        void UpdateProtocolsEnabled(IISSiteDetails iisSiteDetails, IList<string> protocolChoices, bool enabled);
        /// <summary>
        /// The helper passes the whole list from GetUpdatedPackages, with the wanted package's
        /// IsSelected set to true, and then reloads the protocols.
        /// </summary>
        void UpdateDeployedProtocols(IISSiteDetails iisSiteDetails, IList<Package> updatedPackages);
        IList<AuthenticationProtocol> GetProtocols(IISSiteDetails iisSiteDetails);
        IList<Package> GetUpdatedPackages(IISSiteDetails iisSiteDetails);
        IList<Package> GetUpdatedPackages(IList<AuthenticationProtocol> protocols);
        void UpdateTokenValidationServicesForAppController(IISSiteDetails iisSiteDetails, IList<Farmset> farmsets);
        void RemoveRelyingPartyCertificate(IISSiteDetails iisSiteDetails, string relyingPartyId, string certificateId);
        void InstallXMLServiceAuth(AuthenticationService authServices, Farms farm);
        void ExportSAMLEncryptionCertificate(AuthenticationService authService, string filePath);
        void ExportSAMLSigningCertificate(AuthenticationService authService, string filePath);
    }
}
