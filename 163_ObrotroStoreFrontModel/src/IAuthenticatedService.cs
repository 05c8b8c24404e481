using System;
using System.Linq;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.StoreFront.Model
{
  /// <summary>
  /// Services currently supporting generalised use the authentiocation service should implement this interface.
  /// They can then be linked to any number of authentication services.
  /// Editing physical manifest file on disk should be handled by the service itself when it saves - not via help from the authentication service.
  /// Simpler if all services are handled in the same way - automatic section registration is so much better!
  /// Not all services use hmac tokens for authentication - these methods will be empty and rely on service manager to avoid calling them.
  /// </summary>
  public interface IAuthenticatedService
  {
    /// <summary>
    /// Assign the authentication service to this web service. Add links to this web's token manager instances.
    /// Token managers will have been added to the related token manager and validator collections.
    /// The host base address must be added to the signature.
    /// Replace signature config file section (also available on the web path) to reflect token managers configured.
    /// If the manager already exists the service should just update the manager's validator collection.
    /// As the signature section is a reflection of the hmac collection there will be no verification checks performed.
    /// Call Update when done.
    /// </summary>
    /// <param name="authenticationService"></param>
    /// <param name="hostbaseUrl"></param>
    void SetAuthenticationService(AuthenticationService authenticationService, Uri hostbaseUrl);
    /// <summary>
    /// Remove links to this authentication service from the web service. Remove the host base address from the signature.
    /// Remove any unbackted links to token managers. (Token manager and validator collections will already have been altered).
    /// Update the signature section and call Update.
    /// </summary>
    /// <param name="authenticationService"></param>
    void RemoveAuthenticationService(AuthenticationService authenticationService);
  }
}
