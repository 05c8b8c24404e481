/*
 * Marks a message that exposes a read-only web logoff URL string.
 */
namespace Obrotro.DeliveryServices.Security.Messages.Extensions
{
    public interface IWebLogoffUrlContainer
    {
        string WebLogoffUrl { get; }
    }
}
