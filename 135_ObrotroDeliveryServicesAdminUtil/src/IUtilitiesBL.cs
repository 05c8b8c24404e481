using System;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Framework.Utilities;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Interface to calling Utilities methods
    /// </summary>
    public interface IUtilitiesBL
    {
        /// <summary>
        /// Get a List of the Websites that already have Delivery Services Applications 
        /// </summary>
        /// <returns>A list of Applications that are found to be Delivery Services Applications</returns>
        IList<IISSiteDetails> GetDeliveryServicesWebApplications();
        /// <summary>
        /// Reports whether the site is configured, with the base host address and plugin switches
        /// below acting on that configuration.
        /// </summary>
        Boolean IsSiteConfigured();
        /// <summary>
        /// Returns the base host address together with the numeric id of the site it belongs to,
        /// both through out parameters.
        /// </summary>
        void GetBaseHostUri(out string hostBaseUri, out long siteId);
        void SetBaseHostUri(string uri, long siteId);
        string GetSuggestedBaseHostUri(long siteId);
        bool GetPluginEnabledStatus(string pluginName);
        void SetPluginEnabledStatus(string pluginName, bool isEnabled);
        void RemoveBaseHostUri();

        /// <summary>
        /// Details of the server these operations run against.
        /// </summary>
        ServerInfo LocalServer { get; }
    }
}
