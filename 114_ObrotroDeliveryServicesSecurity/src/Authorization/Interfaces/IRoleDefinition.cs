namespace Obrotro.DeliveryServices.Security.Authorization.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// A role, named, backed by a Windows group SID and by certificate thumbprints.
    /// </summary>
    public interface IRoleDefinition
    {
        string Name { get; }

        string WindowsGroupSid { get; }

        IList<byte[]> CertificateThumbprints { get; }
    }
}
