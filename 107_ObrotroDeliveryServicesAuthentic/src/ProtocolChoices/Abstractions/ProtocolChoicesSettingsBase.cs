/*
 * Mutable holder pairing an issuing token service id with protocol choice settings keyed by
 * string, filled in place through its public setters.
 */
using System.Collections.Generic;
using Interfaces = Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Abstractions
{
    public class ProtocolChoicesSettingsBase : Interfaces.IProtocolChoicesSettings
    {
        public string IssuingTokenServiceId { get; set; }

        public IDictionary<string, Interfaces.IProtocolChoiceSettings> ProtocolChoices { get; set; }
    }
}
