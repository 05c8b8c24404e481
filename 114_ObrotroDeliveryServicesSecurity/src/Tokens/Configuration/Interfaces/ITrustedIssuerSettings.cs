/*
 * Configuration for one trusted issuer: id, a location string, a single VerifyId, and a list of
 * VerifyIds.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System.Collections.Generic;

    public interface ITrustedIssuerSettings
    {
        string Id { get; }

        string Location { get; }

        string VerifyId { get; }

        List<string> VerifyIds { get; }
    }
}
