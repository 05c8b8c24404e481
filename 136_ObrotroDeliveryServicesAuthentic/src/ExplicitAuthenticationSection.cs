/*
 * Maps an explicit-authentication settings object onto a configuration section that holds a route
 * table and common data. Set and Get both find the route named "StartExplicitAuthentication" in
 * the route table. On that route they look up three default entries by parameter name, compared
 * case-insensitively under the current culture. Set copies the account manager, conversation and
 * claims factory names into those entries' values, and Get reads the same values back into a new
 * settings object.
 */
namespace Obrotro.DeliveryServices.Authentication.Explicit.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration;
    using Obrotro.DeliveryServices.Web.Route.Configuration;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Specialization for Explicit Authentication.
    /// </summary>
    public class ExplicitAuthenticationSection : ConfigurationSection, Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces.IRouteTableElementProvider, IAuthenticationSettingsSection, IConfigManagementSection
    {
        /// <summary>
        /// Name of the stanza containing the route table.
        /// </summary>
        public const string RouteTableName = "routeTable";

        /// <summary>
        /// Name of the stanza containing the commonData.
        /// </summary>
        public const string CommonDataName = "commonData";

        /// <summary>
        /// Gets or sets RouteTable.
        /// </summary>
        [ConfigurationProperty(ExplicitAuthenticationSection.RouteTableName, IsKey = false)]
        public RouteTableElement RouteTable
        {
            get
            {
                // The "as" cast gives null, rather than throwing, when the stored element is
                // missing or of another type.
                return this[ExplicitAuthenticationSection.RouteTableName] as RouteTableElement;
            }

            set
            {
                this[ExplicitAuthenticationSection.RouteTableName] = value;
            }
        }

        /// <summary>
        /// Gets or sets CommonData.
        /// </summary>
        [ConfigurationProperty(ExplicitAuthenticationSection.CommonDataName, IsKey = false)]
        public ObjectCollection CommonData
        {
            get
            {
                // As with RouteTable, a value of the wrong type comes back as null.
                return this[ExplicitAuthenticationSection.CommonDataName] as ObjectCollection;
            }

            set
            {
                this[ExplicitAuthenticationSection.CommonDataName] = value;
            }
        }

        /// <summary>
        /// Set Config.
        /// </summary>
        /// <param name="configurationObject">Config Object.</param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Only an ExplicitAuthentication instance is accepted; any other IConfigObject passes
            // the null check above but fails here with a NullReferenceException.
            var currentConfig = configurationObject as ExplicitAuthentication;
            if (currentConfig == null)
            {
                throw new NullReferenceException("ExplicitAuthentication");
            }
            
            // GetStartRoute uses First, so a missing start route throws InvalidOperationException
            // before any entry is written, and a null route never reaches the helpers below from
            // here.
            var startRoute = this.GetStartRoute();
            var accManFact = GetAccountManagerFactory(startRoute);
            // Each value is written into the element held by the route's defaults, so the change
            // shows up in later Get calls on this section.
            accManFact.Value = currentConfig.AccountManagerFactoryName;
            var convFact = GetConversationFactory(startRoute);
            convFact.Value = currentConfig.ConversationFactoryName;
            var claimsFact = GetClaimsFactory(startRoute);
            claimsFact.Value = currentConfig.ClaimsFactoryName;
        }

        /// <summary>
        /// Get the account manager factory element
        /// </summary>
        /// <param name="startRoute">route</param>
        /// <returns>AM factory</returns>
        private static DefaultElement GetAccountManagerFactory(RouteElement startRoute)
        {
            if (startRoute == null)
            {
                return null;
            }

            // First throws InvalidOperationException when no default has this parameter, and a
            // default with a null Param throws NullReferenceException; a match ignores case, so
            // "AccountManagerFactoryName" is also found.
            return startRoute.Defaults.Entries().First(
                (DefaultElement defs) => defs.Param.Equals("accountManagerFactoryName", StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Get the Claims factory element
        /// </summary>
        /// <param name="startRoute">route</param>
        /// <returns>Claims factory</returns>
        private static DefaultElement GetClaimsFactory(RouteElement startRoute)
        {
            if (startRoute == null)
            {
                return null;
            }

            // Same lookup as GetAccountManagerFactory, keyed on "claimsFactoryName".
            return startRoute.Defaults.Entries().First(
                (DefaultElement defs) => defs.Param.Equals("claimsFactoryName", StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Get the convfactory element
        /// </summary>
        /// <param name="startRoute">route</param>
        /// <returns>Conv factory</returns>
        private static DefaultElement GetConversationFactory(RouteElement startRoute)
        {
            if (startRoute == null)
            {
                return null;
            }

            // The key here is "conversationFactory", with no "Name" suffix, unlike the other two
            // lookups.
            return startRoute.Defaults.Entries().First(
                (DefaultElement defs) => defs.Param.Equals("conversationFactory", StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Get start route associated.
        /// </summary>
        /// <returns>Route stanza.</returns>
        private RouteElement GetStartRoute()
        {
            // If RouteTable is null because the stored element has another type, this line throws
            // NullReferenceException.
            return this.RouteTable.Routes.Entries().First(
                (RouteElement route) => route.Name.Equals("StartExplicitAuthentication", StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Gets Config.
        /// </summary>
        /// <returns>Current Conguration.</returns>
        public IConfigObject Get()
        {
            var route = this.GetStartRoute();
            // A missing default entry throws while the object is being built, so no partial
            // settings object is returned.
            return new ExplicitAuthentication
                {
                    AccountManagerFactoryName = GetAccountManagerFactory(route).Value,
                    ClaimsFactoryName = GetClaimsFactory(route).Value,
                    ConversationFactoryName = GetConversationFactory(route).Value,
                };
        }

        /// <summary>
        /// Gets SectionName.
        /// </summary>
        public string SectionName
        {
            get
            {
                // Gives the name the section was declared under in the configuration file.
                return this.SectionInformation.Name;
            }
        }
    }
}
