/*
 * Plain holder for the template and compiled paths read from configuration.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration
{
    using System.Configuration;

    public class FormsProtocolSettings
    {
        public string TemplatePath { get; set; }

        public string CompiledPath { get; set; }
    }
}
