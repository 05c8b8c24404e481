namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors;
    using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
    using Obrotro.DeliveryServices.Security.Authentication;
    using MachineControlProtocol;
    using NFuseProtocol;
    using PNAgentProtocol;

    /// <summary>
    /// A controller implementation for handling PNA requests using client certificate authentication
    /// established by the <see cref="CertificateAuthenticationRequiredAttribute"/>.
    /// </summary>
    [ValidateInput(false)]
    public class PnaResourcesCertificateController : BasePnaResourcesController, IPnaController, ICertificateAuthenticationConsumer
    {
        /// <summary>
        /// Enumerate the user's applications and desktops
        /// </summary>
        /// <param name="xmlMessage">The enumerate applications and desktops request message.</param>
        /// <param name="userHostAddress">The address of the client. Note a value from the route will take precedence over this one. </param>
        /// <returns>The enumerate/render response.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(LogonMethodValue.smartcard_sson, LogonMethodValue.smartcard_prompt)]
        [CertificateAuthenticationRequired]
        public async Task<ActionResult> Enumerate(
            [ModelBinder(typeof(NFuseProtocolXmlModelBinder))] TRequestAppData xmlMessage,
            [ModelBinder(typeof(Mvc.ModelBinders.ClientAddressModelBinder))] string userHostAddress)
        {
            // The logic is created lazily inside the base class's try block, after the filters
            // have run and set UserInfo. CompatibleLogonMethods admits only the smartcard logon
            // methods, so this controller answers 404 unless one of them is configured.
            var result =
                await this.EnumerateAsync(xmlMessage, userHostAddress, () => this.GetLogic(userHostAddress));
            return result;
        }

        /// <summary>
        /// Launch the user's application or desktop
        /// </summary>
        /// <param name="xmlMessage">The application and desktop launch request message.</param>
        /// <param name="userHostAddress">The address of the client. Note a value from the route will take precedence over this one. </param>
        /// <returns>
        /// A .ica launch file to cause the Obrotro WorkspaceApp to launch the user's session.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(LogonMethodValue.smartcard_sson, LogonMethodValue.smartcard_prompt)]
        [CertificateAuthenticationRequired]
        [PnaGatewayFilter]
        public ActionResult Launch(
            [ModelBinder(typeof(PnaProtocolXmlModelBinder))] TPNAgentResourceRequest xmlMessage,
            [ModelBinder(typeof(Mvc.ModelBinders.ClientAddressModelBinder))] string userHostAddress)
        {
            // Three arguments select the protected base Launch, not this two-parameter action, so
            // this is not a recursive call.
            var result =
                this.Launch(xmlMessage, userHostAddress, () => this.GetLogic(userHostAddress));
            return result;
        }

        /// <summary>
        /// Request the power management operation to perform
        /// </summary>
        /// <param name="xmlMessage">The VDA power management request message.</param>
        /// <param name="userHostAddress">The address of the client. Note a value from the route will take precedence over this one.</param>
        /// <returns>
        /// The power management response message.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(LogonMethodValue.smartcard_sson, LogonMethodValue.smartcard_prompt)]
        [CertificateAuthenticationRequired]
        public async Task<ActionResult> DesktopControl(
            [ModelBinder(typeof(MachineProtocolXmlModelBinder))] TRequestPowerOffMachine xmlMessage,
            [ModelBinder(typeof(Mvc.ModelBinders.ClientAddressModelBinder))] string userHostAddress)
        {
            // Power control follows the same path. The logic is only built once the message has
            // bound.
            var result =
                await this.DesktopControlAsync(xmlMessage, userHostAddress, () => this.GetLogic(userHostAddress));
            return result;
        }

        /// <summary>
        /// Reconnect to an existing user session
        /// </summary>
        /// <param name="xmlMessage">The reconnect agent request message.</param>
        /// <param name="userHostAddress">The address of the client. Note a value from the route will take precedence over this one.</param>
        /// <returns>
        /// The reconnect agent response message telling the Obrotro Workspace App how to reconnect to the session.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(LogonMethodValue.smartcard_sson, LogonMethodValue.smartcard_prompt)]
        [CertificateAuthenticationRequired]
        public async Task<ActionResult> Reconnect(
            [ModelBinder(typeof(NFuseProtocolXmlModelBinder))] TRequestReconnectSessionData xmlMessage,
            [ModelBinder(typeof(Mvc.ModelBinders.ClientAddressModelBinder))] string userHostAddress)
        {
            var result =
                await this.ReconnectAsync(xmlMessage, userHostAddress, () => this.GetLogic(userHostAddress));
            return result;
        }

        /// <summary>
        /// Depends on UserInfo having been set by CertificateAuthenticationRequired. A new action
        /// without that attribute would reach here with UserInfo null and throw, and the base class
        /// turns that into a generic error result.
        /// </summary>
        private PnaResourcesLogic GetLogic(string detectedClientAddress)
        {
            // The token is built from the certificate result's username, domain, SID and groups.
            var accessToken = PnaResourceUtilities.GetAccessToken(this.UserInfo.Username, this.UserInfo.Domain, this.UserInfo.UserSecurityIdentifier, this.UserInfo.Groups?.ToList());
            // A fresh logic instance per request, bound to this request's controller context and
            // client address.
            return new PnaResourcesLogic(this.ControllerContext, detectedClientAddress, accessToken, true);
        }

        /// <inheritdoc />
        public UserInfo UserInfo { get; set; }
    }
}
