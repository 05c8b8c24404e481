/*
 * Exposes a settable Windows identity for the requesting user.
 */
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  public interface IIntegratedWindowsAuthenticationConsumer {
    WindowsIdentity RequestUserIdentity { get; set; }
  }
}
