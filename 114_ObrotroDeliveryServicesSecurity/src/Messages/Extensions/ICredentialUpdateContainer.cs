/*
 * Marks a message that carries a settable list of credential updates.
 */
namespace Obrotro.DeliveryServices.Security.Messages.Extensions
{
    using System.Collections.Generic;

    public interface ICredentialUpdateContainer
    {
        List<CredentialUpdateInfo> CredentialUpdateList { get; set; }
    }
}
