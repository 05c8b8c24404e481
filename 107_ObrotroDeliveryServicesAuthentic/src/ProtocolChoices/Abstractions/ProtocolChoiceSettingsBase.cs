/*
 * Plain mutable holder for one protocol choice; ProtocolChoiceElement.GetProtocolChoiceSettings
 * fills a new instance from configuration, with properties copied into a fresh dictionary.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Abstractions
{
    public class ProtocolChoiceSettingsBase : IProtocolChoiceSettings
    {
        public string RelativeUrl { get; set; }

        public IDictionary<string, string> Properties { get; set; }

        public bool IsEnabled { get; set; }
    }
}
