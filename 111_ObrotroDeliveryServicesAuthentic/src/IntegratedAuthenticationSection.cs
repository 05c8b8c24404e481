/*
 * Stores and reads the integrated Windows authentication claims factory name as the
 * "claimsFactoryName" default of the "authenticate" route in this section's route table. Set casts
 * the incoming object and overwrites that default in place, while Get reads it back into a new
 * settings object. Both find the route and then the default by a case-insensitive, current-culture
 * name match, taking the first hit.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Configuration
{
    public class IntegratedAuthenticationSection : RouteSection, IAuthenticationSettingsSection
    {
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException(nameof(configurationObject));
            }

            var integratedWindowsAuthentication = configurationObject as IntegratedWindowsAuthentication;

            if (integratedWindowsAuthentication == null)
            {
                // A non-null object of any other type ends here, before the route table is read or
                // changed.
                throw new NullReferenceException(nameof(IntegratedWindowsAuthentication));
            }

            var startRoute = this.GetStartRoute();
            var claimsFactory = GetClaimsFactory(startRoute);
            claimsFactory.Value = integratedWindowsAuthentication.ClaimsFactoryName;
        }

        private static DefaultElement GetClaimsFactory(RouteElement startRoute)
        {
            if (startRoute == null) return null;

            var res = from defs in startRoute.Defaults.Entries()
                      where defs.Param.Equals("claimsFactoryName", StringComparison.CurrentCultureIgnoreCase)
                      select defs;
            // First throws InvalidOperationException when no default matches; with duplicates, the
            // earliest entry wins.
            return res.First();
        }

        private RouteElement GetStartRoute()
        {
            var res = from route in this.RouteTable.Routes.Entries()
                      where route.Name.Equals("authenticate", StringComparison.CurrentCultureIgnoreCase)
                      select route;
            // A missing "authenticate" route throws here, so Get and Set both fail.
            return res.First();
        }

        public IConfigObject Get()
        {
            var authStartRoute = GetStartRoute();
            // Only ClaimsFactoryName is filled in; other properties keep their defaults.
            return new IntegratedWindowsAuthentication
            {
                ClaimsFactoryName = GetClaimsFactory(authStartRoute).Value,
            };
        }

        public string SectionName => SectionInformation.Name;
    }
}
