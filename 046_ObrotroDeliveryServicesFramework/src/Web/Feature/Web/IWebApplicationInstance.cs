using System;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Feature.Web
{
    /// <summary>
    ///     Represents an Feature instance targeting a particular web application.
    /// </summary>
    public interface IWebApplicationInstance : IFeatureInstance
    {
        #region Properties


        /// <summary>
        ///     The site in which the web application lives.
        /// </summary>
        long SiteId { get; set; }


        /// <summary>
        ///     The virtual path in the site in which the web application lives.
        /// </summary>
        string VirtualPath { get; set; }


        /// <summary>
        ///     IIS application configuration location keyword.  For example, a web application could use the location keyword of
        ///     "d" and the actual configuration could live in "sitename/d".
        /// </summary>
        string ConfigLocation { get; }


        /// <summary>
        ///     Tenant in which the web application is installed (zero by default).
        /// </summary>
        Guid TenantId { get; }


        /// <summary>
        ///     Gets a friendly name for the web service.
        /// </summary>
        string ServiceFriendlyName { get; }

        #endregion
    }
}
