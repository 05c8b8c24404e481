using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Mvc.Utilities;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    public static class AttributeUtils
    {
        #region ActionExecutingContext Methods

        /// <summary>
        /// Gets the culture information based on userLanguages header
        /// </summary>
        /// <param name="filterContext">context</param>
        /// <returns>Culture info for each of userLanguages</returns>
        public static IEnumerable<CultureInfo> GetRequestedCultures(ActionExecutingContext filterContext)
        {
            // Both overloads read the same request header; only the filter context type differs.
            return UserLanguageParser.ParseUserLanguages(filterContext.HttpContext.Request.UserLanguages);
        }

        #endregion

        #region ActionExecutedContext Methods

        /// <summary>
        /// Gets the culture information based on userLanguages header
        /// </summary>
        /// <param name="filterContext">context</param>
        /// <returns>Culture info for each of userLanguages</returns>
        public static IEnumerable<CultureInfo> GetRequestedCultures(ActionExecutedContext filterContext)
        {
            return UserLanguageParser.ParseUserLanguages(filterContext.HttpContext.Request.UserLanguages);
        }

        #endregion

        #region Culture-related Methods

        /// <summary>
        /// Gets the available cultures in the current context.
        /// </summary>
        /// <returns>Available cultures</returns>
        public static IEnumerable<CultureInfo> GetAvailableCultures()
        {
            // If there is no template engine or there is no localizer factory, return an empty enumeration
            var engine = ServiceLocation.GetInstanceOrDefault<FormsTemplateEngine>();

            // With no engine or no localiser factory there are no available cultures, so callers
            // get an empty list and never null.
            return engine == null || engine.LocaliserFactory == null
                ? Enumerable.Empty<CultureInfo>()
                : engine.LocaliserFactory.AvailableLocales;
        }

        #endregion
    }
}
