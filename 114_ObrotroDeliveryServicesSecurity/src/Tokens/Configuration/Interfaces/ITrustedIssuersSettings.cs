/*
 * Lists trusted issuer settings with a single DecipherId that applies to the whole list.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System.Collections.Generic;

    public interface ITrustedIssuersSettings : IList<ITrustedIssuerSettings>
    {
        string DecipherId { get; }
    }
}
