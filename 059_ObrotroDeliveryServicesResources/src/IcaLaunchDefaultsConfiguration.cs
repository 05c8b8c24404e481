/*
 * Pairs a template name with a ClientType as plain settable properties.
 */
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class IcaLaunchDefaultsConfiguration
    {
        public string TemplateName { get; set; }

        public ClientType ClientType { get; set; }
    }
}
