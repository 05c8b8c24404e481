/*
 * Holds two URL attributes read from the configuration file, a detection-ticket URL and a
 * detection-status URL. Both are required and default to an empty string. Unlike the neighbouring
 * elements, this class has no Set or Get for converting to a model object.
 */
using System.Configuration;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class ClientAssistantProxy : ConfigurationElement
    {
        private const string GetDetectionTicketUrlAttribute = "getDetectionTicketURL";
        private const string GetDetectionStatusUrlAttribute = "getDetectionStatusURL";

        [ConfigurationProperty(GetDetectionTicketUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string GetDetectionTicketURL
        {
            get { return (string)this[GetDetectionTicketUrlAttribute]; }
            set { this[GetDetectionTicketUrlAttribute] = value; }
        }

        [ConfigurationProperty(GetDetectionStatusUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string GetDetectionStatusURL
        {
            get { return (string)this[GetDetectionStatusUrlAttribute]; }
            set { this[GetDetectionStatusUrlAttribute] = value; }
        }
    }
}
