/*
 * Converts between this configuration section and a PnaAuthentication object. Set copies the
 * object's change-password flag into the section attribute. Get builds a new object from that flag
 * plus the URL of the first route whose data holds the value "PNA.ChangePassword".
 */
using System;
using System.Configuration;

using System.Linq;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Authentication;


namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration
{
    public class PnaAuthenticationSection : RouteSection, IConfigManagementSection
    {
        public const string ChangePasswordAllowedAttribute = "changePasswordEnabled";

        /// <summary>
        /// Gets or sets whether Change of Password is enabled.
        /// </summary>
        [ConfigurationProperty(ChangePasswordAllowedAttribute, DefaultValue = false, IsRequired = true)]
        public Boolean ChangePasswordEnabled
        {
            // When the attribute is absent, the indexer yields the declared default of false, so
            // the cast receives a Boolean.
            get { return (Boolean)this[ChangePasswordAllowedAttribute]; }
            set { this[ChangePasswordAllowedAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Only a PnaAuthentication is accepted; any other IConfigObject fails the cast and
            // throws below.
            PnaAuthentication auth = configurationObject as PnaAuthentication;
            if (auth == null)
            {
                throw new NullReferenceException("PnaAuthentication");
            }

            ChangePasswordEnabled = auth.ChangePasswordEnabled;
        }

        public IConfigObject Get()
        {
            // This scans every route's data entries and takes the first match; FirstOrDefault
            // gives null when none match.
            RouteElement route = RouteTable.Routes.Entries().
                FirstOrDefault(rt => rt.Data.Entries().Any(data => data.Value.Equals("PNA.ChangePassword")));
            // IsEnabled is set to true whatever the section holds.
            PnaAuthentication auth = new PnaAuthentication()
                {
                    IsEnabled = true,
                    ChangePasswordEnabled = ChangePasswordEnabled
                };
            // With no matching route, ChangePasswordUrl is left at its default.
            if (route != null)
            {
                auth.ChangePasswordUrl = route.Url;
            }
            return auth;
        }

        /// <summary>
        /// Gets the name of the configuration section.
        /// </summary>
        public string SectionName
        {
            get { return SectionInformation.Name; }
        }
    }
}
