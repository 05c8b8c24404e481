/*
 * Exposes the PNA explicit-logon endpoints for enumerate, launch, desktop control and reconnect.
 * Each action receives its XML message through a protocol-specific model binder and the client
 * address through ClientAddressModelBinder. It then hands both to a base-class helper, together
 * with a factory that builds PnaResourcesLogic from the message's credentials. Launch alone runs
 * synchronously and passes through the gateway filter first.
 */
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using com.obrotro.wing.core;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    /// <summary>
    /// Turns off ASP.NET request validation, which would otherwise reject request content that
    /// looks like markup.
    /// </summary>
    [ValidateInput(false)]
    public class PnaResourcesExplicitController : BasePnaResourcesController, IPnaController
    {
        [HttpPost]
        [CompatibleLogonMethods(LogonMethodValue.anonymous, LogonMethodValue.prompt)]
        public async Task<ActionResult> Enumerate([ModelBinder(typeof(NFuseProtocolXmlModelBinder))]NFuseProtocol.TRequestAppData xmlMessage, [ModelBinder(typeof(ClientAddressModelBinder))]string userHostAddress)
        {
            // The lambda defers building the logic, and reading the message's credentials, until
            // the helper invokes it.
            return await EnumerateAsync(xmlMessage, userHostAddress, () => GetLogic(userHostAddress, xmlMessage.Credentials.ToCredentials()));
        }

        [HttpPost]
        [CompatibleLogonMethods(LogonMethodValue.anonymous, LogonMethodValue.prompt)]
        [PnaGatewayFilter]
        public ActionResult Launch([ModelBinder(typeof(PnaProtocolXmlModelBinder))]PNAgentProtocol.TPNAgentResourceRequest xmlMessage, [ModelBinder(typeof(ClientAddressModelBinder))]string userHostAddress)
        {
            return Launch(xmlMessage, userHostAddress, () => GetLogic(userHostAddress, xmlMessage.Credentials.ToCredentials()));
        }

        [HttpPost]
        [CompatibleLogonMethods(LogonMethodValue.anonymous, LogonMethodValue.prompt)]
        public async Task<ActionResult> DesktopControl([ModelBinder(typeof(MachineProtocolXmlModelBinder))]MachineControlProtocol.TRequestPowerOffMachine xmlMessage, [ModelBinder(typeof(ClientAddressModelBinder))]string userHostAddress)
        {
            return await DesktopControlAsync(xmlMessage, userHostAddress, () => GetLogic(userHostAddress, xmlMessage.Credentials.ToCredentials()));
        }

        [HttpPost]
        [CompatibleLogonMethods(LogonMethodValue.anonymous, LogonMethodValue.prompt)]
        public async Task<ActionResult> Reconnect([ModelBinder(typeof(NFuseProtocolXmlModelBinder))]NFuseProtocol.TRequestReconnectSessionData xmlMessage, [ModelBinder(typeof(ClientAddressModelBinder))]string userHostAddress)
        {
            return await ReconnectAsync(xmlMessage, userHostAddress, () => GetLogic(userHostAddress, xmlMessage.Credentials.ToCredentials()));
        }

        private PnaResourcesLogic GetLogic(string detectedClientAddress, Credentials credentials)
        {
            // Turns the request credentials into an access token and creates a logic object bound
            // to this controller context and the detected client address.
            return new PnaResourcesLogic(ControllerContext, detectedClientAddress,
                    PnaResourceUtilities.GetAccessToken(credentials), false);
        }
    }
}
