/*
 * Lists relying party settings, along with a signing id and default and maximum lifetimes that
 * apply to the list as a whole.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System.Collections.Generic;

    public interface IRelyingPartiesSettings : IList<IRelyingPartySettings>
    {
        string SigningId { get; }

        System.TimeSpan DefaultLifetime { get; }

        System.TimeSpan MaxLifetime { get; }
    }
}
