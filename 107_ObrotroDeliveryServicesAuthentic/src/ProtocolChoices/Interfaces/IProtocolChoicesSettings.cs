/*
 * Read-only view of an issuing token service id plus protocol choices keyed by name.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces
{
    public interface IProtocolChoicesSettings
    {
        string IssuingTokenServiceId { get; }

        IDictionary<string, IProtocolChoiceSettings> ProtocolChoices { get; }
    }
}
