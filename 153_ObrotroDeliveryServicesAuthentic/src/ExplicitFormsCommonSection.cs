namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Configuration
{
    using System;
    using System.Linq;

    using Obrotro.DeliveryServices.Web.Route.Configuration;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>Configuration section for the common forms authentication configuration model.
    /// </summary>
    public class ExplicitFormsCommonSection : RouteSection, IAuthenticationSettingsSection
    {
        /// <summary>Sets configuration based on the provided configuration object which must be a
        /// CommonFormsAuthentication object.
        /// </summary>
        /// <param name="configurationObject">The configuration object.</param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            CommonFormsAuthentication model = configurationObject as CommonFormsAuthentication;
            if (model == null)
            {
                // A non-null object of the wrong type is reported with NullReferenceException
                // naming the expected type, not with an ArgumentException.
                throw new NullReferenceException("CommonFormsAuthentication");
            }

            this.SetChangePassword(model);
        }

        /// <summary>Sets configuration for the change password functionality.</summary>
        /// <param name="commonFormsAuthentication">A CommonFormsAuthentication object.</param>
        private void SetChangePassword(CommonFormsAuthentication commonFormsAuthentication)
        {
            // A missing ChangePassword leaves the route defaults untouched rather than clearing
            // them.
            if (commonFormsAuthentication.ChangePassword == null)
            {
                return;
            }

            var startRoute = GetChangePasswordStartRoute();
            var conversationFactoryElement = GetConversationFactory(startRoute);
            // The element is updated in place, so the new name takes effect when this route
            // section is saved; a null name is written as given.
            conversationFactoryElement.Value = commonFormsAuthentication.ChangePassword.ConversationFactoryName;

            var claimsFactoryElement = GetClaimsFactory(startRoute);
            claimsFactoryElement.Value = commonFormsAuthentication.ChangePassword.ClaimsFactoryName;
        }

        /// <summary>Gets the change password settings from the start change password route.</summary>
        /// <returns>The change password settings.</returns>
        private ChangePasswordSettings GetChangePassword()
        {
            var startRoute = GetChangePasswordStartRoute();

            // Reading always builds ChangePasswordSettings from the route, so Get never returns a
            // null ChangePassword even though Set accepts one.
            return new ChangePasswordSettings
            {
                ClaimsFactoryName = GetClaimsFactory(startRoute).Value,
                ConversationFactoryName = GetConversationFactory(startRoute).Value
            };
        }

        /// <summary>Gets the start change password route's claims factory element.</summary>
        /// <param name="startRoute">The start change password route element.</param>
        /// <returns>The start change password route's claims factory element.</returns>
        private static DefaultElement GetClaimsFactory(RouteElement startRoute)
        {
            if (startRoute == null)
            {
                return null;
            }

            // First throws when the start route has no default whose Param matches
            // claimsFactoryName ignoring case; only the first match is returned if duplicates
            // exist.
            return startRoute.Defaults.Entries().First(defs => defs.Param
                            .Equals(
                                "claimsFactoryName",
                                StringComparison
                                    .CurrentCultureIgnoreCase));
        }

        /// <summary>Gets the start change password route's conversation factory element.</summary>
        /// <param name="startRoute">The start change password route element.</param>
        /// <returns>The start change password route's conversation factory element.</returns>
        private static DefaultElement GetConversationFactory(RouteElement startRoute)
        {
            if (startRoute == null)
            {
                return null;
            }

            // The parameter looked up here is conversationFactory, with no Name suffix, unlike
            // claimsFactoryName; both must match the route's defaults exactly apart from case.
            return startRoute.Defaults.Entries().First(defs => defs.Param
                            .Equals(
                                "conversationFactory",
                                StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>Gets the start change password route element.</summary>
        /// <returns>The start change password route element.</returns>
        private RouteElement GetChangePasswordStartRoute()
        {
            // Enumerable.First throws InvalidOperationException when no route is named
            // StartChangePassword, so both reading and writing require that route; the null checks
            // in the factory getters therefore never see a null from here.
            return this.RouteTable.Routes.Entries().First(
                            route => route.Name
                                .Equals(
                                    "StartChangePassword",
                                    StringComparison
                                        .CurrentCultureIgnoreCase));
        }

        #region IConfigManagement

        /// <summary>Gets the configuration held by this section.</summary>
        /// <returns>A CommonFormsAuthentication object.</returns>
        public IConfigObject Get()
        {
            // Get and Set are meant to round-trip: only the change password settings are carried
            // between the model and the route table.
            return new CommonFormsAuthentication
            {
                ChangePassword = this.GetChangePassword(),
            };
        }

        /// <summary>Gets the name of the section.</summary>
        public string SectionName
        {
            get
            {
                return this.SectionInformation.Name;
            }
        }

        #endregion IConfigManagement
    }
}
