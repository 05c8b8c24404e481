/*
 * Logs a missing or invalid routing section as an error with message id 1 in category 2006, taking
 * the text from RoutingLocaliser.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Diagnostics
{
    [LoggingConstantsClass]
    public static class RoutingLogger
    {
        [LoggingCategory("Routing")]
        internal const short Category = 2006;

		internal const short MissingOrInvalidRoutingConfigurationId = 1;

		/// <summary>
		/// A null sectionName is accepted and becomes an empty string in the message.
		/// </summary>
		public static void LogMissingOrInvalidRoutingConfigurationError(string sectionName)
		{
			string message = RoutingLocaliser.MissingOrInvalidRoutingSection(sectionName);
			Logger.LogMessage(MissingOrInvalidRoutingConfigurationId, Category, MessageType.ERROR, null, message);
		}
    }

   
}
