/*
 * Declares operations on an AuthenticationService's protocols: listing available protocol names,
 * adding or removing named protocols, setting their enabled state, and adding the defaults that
 * AddAuthenticationService applies right after installation.
 */
namespace Obrotro.StoreFront.Authentication.Protocols
{
    using System.Collections.Generic;
    using Obrotro.StoreFront.Authentication;
    using Obrotro.StoreFront.Model.Authentication;

    public interface IProtocolManagement
    {
        void SetAuthenticationProtocolEnabledState(AuthenticationService service, List<string> protocols, bool enabled);
        IEnumerable<string> GetAllAvailableAuthenticationProtocolNames();
        void AddProtocolsToService(AuthenticationService service, List<string> protocols);
        void RemoveProtocolsFromService(AuthenticationService service, List<string> protocols);
        void AddDefaultAuthenticationProtocols(AuthenticationService service);
    }
}
