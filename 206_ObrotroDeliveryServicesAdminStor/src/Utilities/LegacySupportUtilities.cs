using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Utilities
{
    /// <summary>
    /// Provides apis that can be used from Stores Snapin to help with legacy support 
    /// </summary>
    public static class LegacySupportUtilities
    {
        #region Public Methods

        /// <summary>
        /// Determines whether the expired passwords is allowing the user to change passwords.
        /// </summary>
        /// <param name="storeSiteSummary">The store site summary.</param>
        /// <returns>
        ///   <c>true</c> if the store supports change password; otherwise, <c>false</c>.
        /// </returns>
        public static bool GetAllowUserToChangeExpiredPassword(StoreSiteSummary storeSiteSummary)
        {
            // Every failure below results in false, so callers never have to handle an exception
            // from this check.
            try
            {
                // No change password for anonymous stores
                if (storeSiteSummary.IsAnonymous)
                {
                    Logger.TraceInfo("Store '{0}' is an anonymous store and does not supports change password.", storeSiteSummary.IISSiteDetails.FriendlyName);
                    return false;
                }

                // ResolveOrDefault returns null when the component is not registered, and that
                // case is treated as change not allowed.
                var explicitCommon = IoC.ResolveOrDefault<IExplicitCommonBL>();
                if (explicitCommon == null)
                {
                    Logger.TraceInfo("LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(): ExplicitCommon BL not loaded. Change password is considered false.");
                    return false;
                }

                // The cached data model is used when present. Otherwise it is loaded for the
                // store's authentication service site.
                ExplicitCommonModel explicitCommonModel = explicitCommon.DataModel ??
                                                 explicitCommon.RefreshExplicitDataModel(new IISSiteDetails
                                                                                     {
                                                                                         Id = storeSiteSummary.AuthServiceSiteId,
                                                                                         VirtualPath = storeSiteSummary.AuthServiceVirtualPath
                                                                                     });

                if (explicitCommonModel == null)
                {
                    Logger.TraceInfo("LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(): The ExplicitCommonDataModel is null. Change password is considered false.");
                    return false;
                }

                PasswordOptions passwordOptions = explicitCommonModel.PasswordOptions;
                if (passwordOptions == null)
                {
                    Logger.TraceInfo("LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(): The ExplicitCommonDataModel.PasswordOptions is null. Change password is considered false.");
                    return false;
                }

                // All options except Never are considered allowed even TimeSensitive as the StoreFront doesn't have support for the
                // ExplictCommonFeature toast.
                bool allowed = passwordOptions.AllowUserToChangePassword != PasswordChangeOption.Never;
                // Only Never blocks the change; any other option counts as allowed.
                Logger.TraceInfo("GetAllowUserToChangeExpiredPassword set to '{0}'", allowed);
                return allowed;
            }
            catch (Exception ex)
            {
                Logger.TraceInfo("LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(): An exception occurred. Change password is considered false. Details: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets the PNA configuration URL from store.
        /// </summary>
        /// <param name="storeSiteSummary">The store site summary.</param>
        /// <returns></returns>
        public static string GetPnaConfigUrlFromStore(StoreSiteSummary storeSiteSummary)
        {
            // The suffix is appended without trimming, so a Url ending in '/' yields a double
            // slash. The result must match the stored default URL character for character for
            // GetDefaultPnaStore.
            return storeSiteSummary.Url + DefaultRelativeServerUrl;
        }

        /// <summary>
        /// Gets the PNA configuration URL from the store name.
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <param name="hostBaseUrl">The host base URL.</param>
        /// <returns></returns>
        public static string GetPnaConfigUrlFromStoreName(string storeName, string hostBaseUrl)
        {
            // An empty store name gives an empty URL. A null hostBaseUrl with a non-empty store
            // name throws on TrimEnd.
            if (string.IsNullOrEmpty(storeName))
            {
                return string.Empty;
            }

            hostBaseUrl = hostBaseUrl.TrimEnd(new[] {'/'});

            return string.Format("{0}/Obrotro/{1}{2}", hostBaseUrl, storeName, DefaultRelativeServerUrl);
        }

        /// <summary>
        /// Gets the default PNA store.
        /// </summary>
        /// <param name="siteId">The stores site Id.</param>
        /// <returns></returns>
        public static StoreSiteSummary GetDefaultPnaStore(long siteId)
        {
            // Finds the store whose config URL equals the site's stored default. Returns null when
            // there are no stores, no default, or no match.
            List<StoreSiteSummary> stores = StoresController.AllStoreSummaries;
            if (stores == null || stores.Count <= 0)
            {
                Logger.TraceInfo("GetDefaultPnaStore: No Stores found");
                return null;
            }

            string pnaRedirectConfigUrl = IoC.Resolve<ILegacySupportBL>().GetDefaultPnaConfigUrl(siteId);
            if (!string.IsNullOrEmpty(pnaRedirectConfigUrl))
            {
                // The comparison is ordinal and case-sensitive, so URLs that differ only in case
                // or in a trailing slash do not match.
                return stores.FirstOrDefault(store => pnaRedirectConfigUrl.Equals(GetPnaConfigUrlFromStore(store)));
            }

            return null;
        }

        /// <summary>
        /// Configures the PNA (Legacy) access.
        /// </summary>
        /// <param name="storeSummary">The store summary.</param>
        /// <param name="isXenAppServiceEnabled">if set to <c>true</c> [is xen app service enabled].</param>
        /// <param name="isDefaultStore">if set to <c>true</c> [is default store].</param>
        public static void ConfigurePnaAccess(this StoreSiteSummary storeSummary, bool? isXenAppServiceEnabled, bool isDefaultStore)
        {
            // Turns on legacy (PNA) access for the store and can make it the default PNA store for
            // its site.
            if (storeSummary == null)
            {
                Logger.TraceInfo("Store Summary is null");
                return;
            }

            // Without an explicit value, the store summary's current setting is used.
            var pnaSupportEnabled = isXenAppServiceEnabled ?? storeSummary.IsPnaSupportEnabled;
            if (!pnaSupportEnabled)
            {
                Logger.TraceInfo("PNA support was disabled");
                return;
            }

            var legacySupportBl = IoC.Resolve<ILegacySupportBL>();
            var storeName = storeSummary.IISSiteDetails.FriendlyName;

            Logger.TraceInfo("Legacy Support: ConfigurePnaAccess for store named: '{0}'", storeName);

            // The password change option is worked out before enabling, because EnablePnaSupport
            // takes it as an argument.
            var allowed = LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(storeSummary);
            legacySupportBl.EnablePnaSupport(storeSummary.IISSiteDetails, allowed, storeSummary.IsAnonymous);
            if (!isDefaultStore)
            {
                Logger.TraceInfo("The new store '{0}' was not marked to be default PNA Store", storeName);
                return;
            }

            // A failure to set the default is logged but not rethrown, so the store keeps the PNA
            // support enabled above.
            try
            {
                string pnaConfigUrl = LegacySupportUtilities.GetPnaConfigUrlFromStore(storeSummary);
                legacySupportBl.SetDefaultPnaStore(storeSummary.IISSiteDetails.Id, pnaConfigUrl);
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, "Legacy Support: Failed to set store '{0}' as default store for legacy support.", storeName);
            }
        }

        #endregion
        private const string DefaultRelativeServerUrl = "/PNAgent/config.xml";
    }
}
