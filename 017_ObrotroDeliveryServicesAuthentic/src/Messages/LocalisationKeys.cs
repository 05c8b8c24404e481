/*
 * Builds each localisation key by prefixing its name with the "ExplicitJson:" bundle prefix,
 * giving keys such as "ExplicitJson:CouldNotParseJsonRequest".
 */
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Messages
{
  public class LocalisationKeys
    {
        public static readonly string BaseName = "ExplicitJson";
        /// <summary>
        /// BaseName must be initialised before this field, because static initialisers run in
        /// textual order.
        /// </summary>
        public static readonly string ResourceBundle = BaseName + ":";
        // Keys
        public static readonly string CouldNotParseJsonRequest = ResourceBundle + "CouldNotParseJsonRequest";
        public static readonly string ExplictJsonServiceNotEnabled = ResourceBundle + "ExplictJsonServiceNotEnabled";
        public static readonly string UnhandledExceptionOccurred = ResourceBundle + "UnhandledExceptionOccurred";
    }
}
