/*
 * Read-only view of one protocol choice: relative URL, string properties and enabled flag.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces
{
    public interface IProtocolChoiceSettings
    {
        string RelativeUrl { get; }

        IDictionary<string, string> Properties { get; }

        bool IsEnabled { get; }
    }
}
