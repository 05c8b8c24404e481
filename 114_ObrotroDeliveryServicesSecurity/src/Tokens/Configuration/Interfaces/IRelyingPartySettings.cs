/*
 * Configuration for one relying party: its id, an EncipherId, default and maximum token lifetimes,
 * and an impersonation level.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using Claims.Interfaces;

    public interface IRelyingPartySettings
    {
        string Id { get; }

        string EncipherId { get; }

        System.TimeSpan DefaultLifetime { get; }

        System.TimeSpan MaxLifetime { get; }
        
        ImpersonationLevel ImpersonationLevel { get; }
    }
}
