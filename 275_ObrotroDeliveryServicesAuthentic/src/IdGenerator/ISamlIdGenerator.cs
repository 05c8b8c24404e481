namespace Obrotro.DeliveryServices.Authentication.Saml20.IdGenerator
{
    /// <summary>
    /// Defines an interface for generating ids in SAML requests and responses. This interface allows customizing
    /// how ids are generated in order to generate ids that the remote SAML identity provider can understand and accept.
    /// </summary>
    public interface ISamlIdGenerator
    {
        /// <summary>
        /// Generates an id for a SAML message.
        /// </summary>
        /// <returns>An id for a SAML message.</returns>
        string GenerateId();
    }
}
