/*
 * Edits the PNA section of a store service: who may change passwords, the logon method, which
 * store the site-wide PNA redirect points clients to, and the certificates trusted for named
 * servers. Each method takes a StoreService obtained elsewhere, checks it, and changes fields on
 * its PNA settings. The password, logon and redirect methods save what they change. The two
 * certificate methods change collections in memory only and leave saving to the caller.
 * UpdateDefaultPnaStore stores the default store as a URL ending in "/PNAgent/config.xml", and
 * GetDefaultPnaStore finds the store again by stripping that same suffix from the URL path, so the
 * two must use the same suffix.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Diagnostics;
using System.Linq;

namespace Obrotro.StoreFront.Stores.Pna
{
    /// <summary>
    /// Pna control methods
    /// </summary>
    public class PnaManagement
    {
        /// <summary>
        /// Used for site lookups, for root-config feature lookups, and through StoreManagement to
        /// find the store's authentication service; it is not null-checked at construction.
        /// </summary>
        private readonly IFrameworkManagement frameworkManagement;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="frameworkManagement"></param>
        public PnaManagement(IFrameworkManagement frameworkManagement)
        {
            this.frameworkManagement = frameworkManagement;
        }

        /// <summary>
        /// Change the password regime for a Store
        /// </summary>
        /// <param name="storeService">The Store Service</param>
        /// <param name="allowPasswordChange">Allow password change?</param>
        public void UpdatePnaPasswordChangeOption(StoreService storeService, bool allowPasswordChange)
        {
            if (storeService == null)
                throw new ArgumentNullException("storeService");

            // PNA must already be enabled on the store; the method throws instead of enabling it.
            if (!storeService.PNA.IsEnabled)
            {
                Trace.WriteLine(string.Format("PnaManagement::UpdatePnaPasswordChangeOption: PNA is not enabled for the Store: SiteId: {0}, Virtual Path: {1}",storeService.SiteId,storeService.VirtualPath));
                throw new Exception("PNA is not enabled for the Store service");
            }

            // The authentication service may be null; in that case the store is left at "Never"
            // with an empty URL and no authentication settings are touched.
            var storeManagement = new StoreManagement(frameworkManagement);
            var authService = storeManagement.GetStoreAuthenticationService(storeService);

            // set the change password options
            storeService.PNA.ChangePasswordAllowed = "Never";
            // The store is reset to the off state first, so every path that does not grant
            // password change ends with "Never" and an empty URL; for example, allowPasswordChange
            // false always gives that result.
            storeService.PNA.ChangePasswordUrl = string.Empty;

            // A change request is rejected when no ExplicitBL entry exists among the
            // authentication settings; it throws before any Save, so nothing is persisted,
            // although the in-memory store already holds "Never".
            if (allowPasswordChange && authService != null && !authService.AuthenticationSettings.Values.OfType<ExplicitBL>().Any())
            {
                Trace.WriteLine(string.Format("PnaManagement::UpdateStorePnaPasswordChangeOption: The change password option for the pna store: Virtual Path: {0}, SiteId: {1} has not been set. The explicitCommonFeature is not installed.",storeService.VirtualPath,storeService.SiteId));
                throw new Exception("Explicit authentication must be enabled in the Authentication service for password change");
            }
 
            if (allowPasswordChange && authService != null)
            {               
                storeService.PNA.ChangePasswordAllowed = "ExpiredOnly";                              
                // The change URL is built from three parts joined by JoinUrlFragments: the site's
                // host base URL, the authentication service's virtual path, and its PNA
                // change-password path.
                storeService.PNA.ChangePasswordUrl = HostUtilities.JoinUrlFragments(frameworkManagement.GetSite(storeService.SiteId).HostbaseUrl.AbsoluteUri, authService.VirtualPath, authService.PnaAuthentication.ChangePasswordUrl);
            }

            // The authentication service is saved only when its flag differs from the requested
            // value, which keeps it in step with the store without needless writes.
            if (authService != null && authService.PnaAuthentication.ChangePasswordEnabled != allowPasswordChange)
            {
                authService.PnaAuthentication.ChangePasswordEnabled = allowPasswordChange;
                authService.Save();
            }
                       
            // The store is saved on every successful pass, even if its values did not change.
            storeService.Save();
        }

        /// <summary>
        /// Change the logon method for this Store
        /// </summary>
        /// <param name="storeService">The Store Service</param>
        /// <param name="logonMethod">The logon method</param>
        public void UpdatePnaLogonMethod(StoreService storeService, LogonMethod logonMethod)
        {
            if (storeService == null)
                throw new ArgumentNullException("storeService");

            if (!storeService.PNA.IsEnabled)
            {
                Trace.WriteLine(string.Format("PnaManagement::UpdatePnaLogonMethod: PNA is not enabled for the Store: SiteId: {0}, Virtual Path: {1}",storeService.SiteId,storeService.VirtualPath));
                throw new Exception("PNA is not enabled for the Store service");
            }

            // Kerberos is enabled only for the pass-through (SSON, Smartcard_SSON) logons, and disabled for
            // every other method.
            bool kerberosEnabled = logonMethod == LogonMethod.SSON || logonMethod == LogonMethod.Smartcard_SSON;

            // Nothing is written when the method is unchanged, so an existing Kerberos flag that
            // disagrees with the current method is not corrected by calling again with the same
            // method.
            if (logonMethod != storeService.PNA.LogonMethod)
            {
                storeService.PNA.LogonMethod = logonMethod;
                storeService.PNA.KerberosEnabled = kerberosEnabled;
                storeService.Save();
            }
        }

        /// <summary>
        /// Set the specified Store as the default pna station
        /// </summary>
        /// <param name="storeService">The pna Store service</param>
        public void UpdateDefaultPnaStore(StoreService storeService)
        {
            if (storeService == null)
                throw new ArgumentNullException("storeService");

            // Only the first PNA redirect feature on the store's site is used; none at all is an
            // error here, whereas GetDefaultPnaStore returns null in that case.
            var pnaRedirectFeature = frameworkManagement.GetRootConfigBasedFeatures(new PnaRedirectServiceFactory(storeService.SiteId)).FirstOrDefault();
            if (pnaRedirectFeature == null)
            {
                throw new Exception("Pna Redirect service not found");
            }

            // The URL joins the site base URL, the store's virtual path and the fixed config.xml
            // suffix; GetDefaultPnaStore relies on this suffix to recover the virtual path.
            var config = HostUtilities.JoinUrlFragments(frameworkManagement.GetSite(storeService.SiteId).HostbaseUrl.AbsoluteUri, storeService.VirtualPath, "/PNAgent/config.xml");
            Trace.WriteLine(string.Format("PnaManagement::UpdateDefaultPnaStore: Setting the default Pna service to, Virtual Path {0}, SiteId: {1}, Config Url: {2}", storeService.VirtualPath, storeService.SiteId, config));

            // The cast assumes the factory yields a PnaRedirectService; any other type makes it
            // throw InvalidCastException.
            var pnaRedirectService = (PnaRedirectService)pnaRedirectFeature;
            pnaRedirectService.PnaRedirect.XmlConfigUrl = new Uri(config);
            // Only the redirect service is saved; the store object itself is not modified.
            pnaRedirectService.Save();
        }

        /// <summary>
        /// Return the default PNA store
        /// </summary>
        /// <param name="siteId">The siteId, the pna redirect is in</param>
        /// <returns>The Store service or null</returns>
        public StoreService GetDefaultPnaStore(long siteId = 1)
        {
            // The site id defaults to 1 when none is given.
            var pnaRedirectFeature = frameworkManagement.GetRootConfigBasedFeatures(new PnaRedirectServiceFactory(siteId)).FirstOrDefault();
            if (pnaRedirectFeature == null)
            {
                // no pna service on this server
                return null;
            }

            const string pnaBasePath = "/PNAgent/config.xml";
            var pnaRedirectService = (PnaRedirectService)pnaRedirectFeature;
            // The virtual path is recovered from the URL; for example, a LocalPath of
            // "/Sales/PNAgent/config.xml" gives "/Sales". Replace removes every occurrence of the
            // suffix, not only a trailing one.
            string path = pnaRedirectService.PnaRedirect.XmlConfigUrl.LocalPath.Replace(pnaBasePath, string.Empty);
            // Returns null when no store on the site has the recovered virtual path.
            var storeService = frameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(siteId) { VirtualPath = path }).Cast<StoreService>().FirstOrDefault();
            return storeService;
        }

        /// <summary>
        /// Trust the certificate
        /// </summary>
        /// <param name="storeService"></param>
        /// <param name="thumbprint"></param>
        /// <param name="serverName"></param>
        public void TrustSmartAccessCertificate(StoreService storeService, string thumbprint, string serverName)
        {
            if (storeService == null)
                throw new ArgumentNullException("storeService");

            if (thumbprint == null)
                throw new ArgumentNullException("thumbprint");

            if (serverName == null)
                throw new ArgumentNullException("serverName");

            // trust the dns name, set the trusted certificate
            // add the certificate to the store

            var certMgrCert = new Certificate(Guid.NewGuid().ToString()) {Thumbprint = thumbprint};
            // Each call adds a new certificate entry with a fresh GUID id; no existing thumbprint
            // is checked, so repeated calls create further entries.
            storeService.Certificates.Add(certMgrCert);
            // The trust entry links the server name to the certificate by id, which is how
            // RevokeTrustSmartAccessCertificate later finds one from the other.
            storeService.PNA.AccessConditionsTrustSettings.AccessConditionsTrusts.Add(new AccessConditionsTrust(serverName, certMgrCert.Id));
        }

        /// <summary>
        /// Revoke the certificate
        /// </summary>
        /// <param name="storeService"></param>
        /// <param name="thumbprint"></param>
        /// <param name="serverName"></param>
        /// <returns>The thumbprint of the removed certificate, or null</returns>
        public string RevokeTrustSmartAccessCertificate(StoreService storeService, string thumbprint, string serverName = null)
        {
            // Stays null when nothing matching is found, and the caller receives null.
            string revokedThumbprint = null;
            if (storeService == null)
                throw new ArgumentNullException("storeService");

            // At least one of thumbprint or server name is required; when both are given, the
            // thumbprint branch wins and the server name is ignored.
            if (string.IsNullOrEmpty(thumbprint) && string.IsNullOrEmpty(serverName))
                throw new ArgumentNullException("thumbprint");

            if (!string.IsNullOrEmpty(thumbprint))
            {
                // Thumbprints match case-insensitively, and only the first matching certificate is
                // revoked.
                var certManagerCert = storeService.Certificates.FirstOrDefault(cert => cert.Thumbprint.Equals(thumbprint, StringComparison.OrdinalIgnoreCase));
                if (certManagerCert != null)
                {
                    revokedThumbprint = certManagerCert.Thumbprint;
                    // Every trust that references the certificate's id is removed before the
                    // certificate itself, so no trust is left pointing at a missing certificate.
                    storeService.PNA.AccessConditionsTrustSettings.AccessConditionsTrusts.RemoveAll(
                        ac => ac.CertificateId.Equals(certManagerCert.Id, StringComparison.OrdinalIgnoreCase));
                    storeService.Certificates.Remove(certManagerCert);
                }
            }
            else
            {
                // Only the first trust for the server name is taken; other trusts that share its
                // certificate stay in place.
                var accessTrust = storeService.PNA.AccessConditionsTrustSettings.AccessConditionsTrusts.FirstOrDefault(ac => ac.ServerName.Equals(serverName, StringComparison.OrdinalIgnoreCase));
                // The certificate is found through the trust's CertificateId; when no trust
                // matched, no certificate matches either.
                var certManagerCert = storeService.Certificates.FirstOrDefault(cert => accessTrust != null && cert.Id.Equals(accessTrust.CertificateId, StringComparison.OrdinalIgnoreCase));

                if (certManagerCert != null)
                {
                    revokedThumbprint = certManagerCert.Thumbprint;
                    storeService.Certificates.Remove(certManagerCert);
                }
                // The trust is removed even when no certificate was found for it, so the return
                // value can be null while the trust is still deleted.
                storeService.PNA.AccessConditionsTrustSettings.AccessConditionsTrusts.Remove(accessTrust);
            }
            return revokedThumbprint;
        }
    }
}
