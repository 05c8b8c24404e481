namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Client
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated;
    using Obrotro.DeliveryServices.Security.Claims.Xml;

    /// <summary>
    /// A WCF service client proxy class for a channel that supports the discovery of user's Schema Claims. The proxy is authored by hand in order to reference the correct delegated interface.
    /// </summary>
    public class DelegatedDirectoryClaimClientProxy : ClientBase<IDelegatedDirectoryClaimFactory>, IDelegatedDirectoryClaimFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatedDirectoryClaimClientProxy"/> class.
        /// </summary>
        public DelegatedDirectoryClaimClientProxy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatedDirectoryClaimClientProxy"/> class.
        /// </summary>
        /// <param name="binding">
        /// The binding.
        /// </param>
        /// <param name="endpointAddress">
        /// The endpoint address.
        /// </param>
        public DelegatedDirectoryClaimClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        /// <summary>
        /// Create the user directory group claim. The method searches the global catalog instead of the local domain, in order to get all the UserPrincipal memberships.
        /// </summary>
        /// <param name="userSecurityIdentifier">
        /// The SecurityIdentifier of the user as a string.
        /// </param>
        /// <param name="issuer">
        /// The host that issued the claim.
        /// </param>
        /// <param name="original">
        /// The source of the claim.
        /// </param>
        /// <param name="requiredProperties">
        /// The required Directory properties. If this parameter is <c>null</c>, the RequiredProperties from <see cref="IConfigurationProvider"/> are used instead.
        /// </param>
        /// <returns>
        /// The Gets the user groups, flattened and transitive (recursive from groups), claim.
        /// </returns>
        public Claim CreateDirectoryClaim(string userSecurityIdentifier, string issuer, string original, IEnumerable<string> requiredProperties)
        {
            // Arguments pass through unchanged, including a null requiredProperties, so any
            // fallback to configured properties happens on the service side. The first use of
            // Channel opens it. Service and transport errors surface here as WCF exceptions. Once
            // the channel is faulted, this proxy cannot be reused, so create a new instance.
            return this.Channel.CreateDirectoryClaim(userSecurityIdentifier, issuer, original, requiredProperties);
        }

        /// <summary>
        /// Create the user directory group claim. The method searches the global catalog instead of the local domain, in order to get all the UserPrincipal memberships.
        /// </summary>
        /// <param name="userSecurityIdentifier">
        /// The SecurityIdentifier of the user as a string.
        /// </param>
        /// <param name="userDomain">
        /// The domain of the user.
        /// </param>
        /// <param name="issuer">
        /// The host that issued the claim.
        /// </param>
        /// <param name="original">
        /// The source of the claim.
        /// </param>
        /// <param name="requiredProperties">
        /// The required Directory properties. If this parameter is <c>null</c>, the RequiredProperties from <see cref="IConfigurationProvider"/> are used instead.
        /// </param>
        /// <param name="searchGC">
        /// If <c>True</c> search across all domains, if <c>false</c> only search the current domain. Note that a domain is not the same as a tree. 
        ///     For example *.domain.com, this is a single domain with a deep tree (i.e. sub domains).
        ///     Where *.mydomain.com and *.otherdomain.com are different domains, and thus separate Global Catalogs.
        /// </param>
        /// <returns>
        /// The Gets the user groups, flattened and transitive (recursive from groups), claim. Warning a large amount of data can be returned.
        /// </returns>
        public Claim CreateDirectoryClaimForAllUserGroups(string userSecurityIdentifier, string userDomain, string issuer, string original, IEnumerable<string> requiredProperties, bool searchGC)
        {
            // userDomain, issuer and original are all strings, so swapping their order compiles
            // but sends the wrong values. Keep the argument order identical to the interface
            // signature. When searchGC is true the reply can be large. A reply bigger than the
            // binding's MaxReceivedMessageSize fails with a communication exception rather than
            // returning a partial claim.
            return this.Channel.CreateDirectoryClaimForAllUserGroups(userSecurityIdentifier, userDomain, issuer, original, requiredProperties, searchGC);
        }
    }
}
