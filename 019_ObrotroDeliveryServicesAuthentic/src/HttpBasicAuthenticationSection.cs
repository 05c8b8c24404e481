/*
 * Maps an HttpBasicAuthentication settings object onto the route configuration and back. Both Set
 * and Get find the route named "authenticate" in the section's route table, then its default whose
 * parameter is "claimsFactoryName". Set writes the claims factory name into that default's value,
 * and Get reads it into a new settings object.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.HttpBasic.Configuration
{
	public class HttpBasicAuthenticationSection : RouteSection, IAuthenticationSettingsSection
	{
		public void Set(IConfigObject configurationObject)
		{
			if (configurationObject == null)
			{
				throw new ArgumentNullException("configurationObject");
			}
			// A configuration object of any other type is rejected, not just a null one.
			var accountConfiguration = configurationObject as HttpBasicAuthentication;
			if (accountConfiguration == null)
			{
				throw new NullReferenceException("HttpBasicAuthentication");
			}
			var startRoute = GetStartRoute();
			var claimsFactory = GetClaimsFactory(startRoute);
			claimsFactory.Value = accountConfiguration.ClaimsFactoryName;
		}

		private static DefaultElement GetClaimsFactory(RouteElement startRoute)
		{
			if (startRoute == null)
			{
				return null;
			}
			return startRoute.Defaults.Entries().First(defs => defs.Param.Equals("claimsFactoryName", StringComparison.CurrentCultureIgnoreCase));;
		}

		private RouteElement GetStartRoute()
		{
			// Matching ignores case, and First throws when no such route exists, so both Get and
			// Set require it.
			return RouteTable.Routes.Entries().First(route => route.Name.Equals("authenticate", StringComparison.CurrentCultureIgnoreCase));
		}

		public IConfigObject Get()
		{
			var startRoute = GetStartRoute();
			var claimsFactory = GetClaimsFactory(startRoute);
			return new HttpBasicAuthentication
			{
				ClaimsFactoryName = claimsFactory.Value
			};
		}

		public string SectionName
		{
			get
			{
				return SectionInformation.Name;
			}
		}
	}
}
