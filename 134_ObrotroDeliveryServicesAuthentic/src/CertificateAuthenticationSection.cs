/*
 * Stores certificate authentication settings in route configuration: the claims factory name lives
 * in the "claimsFactoryName" default of the route named "authenticate". Set writes the name into
 * that default, and Get reads it back into a new CertificateAuthentication, so both need that
 * route and default to exist.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Certificate.Configuration
{
    /// <summary>
    /// Class the defines the Certificate authentication section.
    /// </summary>
    public class CertificateAuthenticationSection : RouteSection, IAuthenticationSettingsSection
    {
        #region IConfigManagement Implementations
        /// <summary>
        /// Set the configuration object.
        /// </summary>
        /// <param name="configurationObject">The certificate authentication settings to apply.</param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any IConfigObject that is not a CertificateAuthentication casts to null, and that
            // case is reported with a NullReferenceException.
            var certificateAuthentication = configurationObject as CertificateAuthentication;
            if (certificateAuthentication == null)
            {
                throw new NullReferenceException("CertificateAuthentication");
            }

            var startRoute = GetStartRoute();
            var claimsFactory = GetClaimsFactory(startRoute);
            claimsFactory.Value = certificateAuthentication.ClaimsFactoryName;
        }

        private static DefaultElement GetClaimsFactory(RouteElement startRoute)
        {
            // The parameter name is matched ignoring case under the current culture, and First
            // throws InvalidOperationException when no default has that name.
            return startRoute == null ? null : startRoute.Defaults.Entries().First(defs => defs.Param.Equals("claimsFactoryName", StringComparison.CurrentCultureIgnoreCase));
        }

        private RouteElement GetStartRoute()
        {
            // First throws when no route is named "authenticate", so Set and Get both fail in that
            // case rather than returning nothing.
            return RouteTable.Routes.Entries().First(route => route.Name.Equals("authenticate", StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Gets the config object.
        /// </summary>
        /// <returns>The certificate authentication settings.</returns>
        public IConfigObject Get()
        {
            var startRoute = GetStartRoute();

            // A new settings object is built on every call, so changing it alters the route only
            // once it is passed to Set.
            return new CertificateAuthentication { ClaimsFactoryName = GetClaimsFactory(startRoute).Value };
        }

        /// <summary>
        /// Gets the section name.
        /// </summary>
        public string SectionName
        {
            get
            {
                return SectionInformation.Name;
            }
        }
        #endregion
    }
}
