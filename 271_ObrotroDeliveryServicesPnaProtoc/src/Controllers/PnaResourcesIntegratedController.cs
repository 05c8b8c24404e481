namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    using System;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors;
    using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;

    using MachineControlProtocol;

    using NFuseProtocol;

    using PNAgentProtocol;

    /// <summary>
    /// Implements the XenApp Services Site PNA interface for StoreFront
    /// </summary>
    [ValidateInput(false)]
    public class PnaResourcesIntegratedController : BasePnaResourcesController, IPnaController, IIntegratedWindowsAuthenticationConsumer
    {
        /// <summary>
        /// Gets or sets the Windows identity of the requesting user.
        /// </summary>
        public WindowsIdentity RequestUserIdentity { get; set; }

        /// <summary>
        /// Enumerate the user's applications and desktops
        /// </summary>
        /// <param name="xmlMessage">The enumerate applications and desktops request message.</param>
        /// <param name="userHostAddress">The address of the client. Note a value from the route will take precedence over this one. </param>
        /// <returns>The enumerate/render response.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [CompatibleLogonMethods(LogonMethodValue.sson)]
        [LocalIntegratedWindowsAuthenticationRequired]
        public async Task<ActionResult> Enumerate(
            [ModelBinder(typeof(NFuseProtocolXmlModelBinder))] TRequestAppData xmlMessage,
            [ModelBinder(typeof(Mvc.ModelBinders.ClientAddressModelBinder))] string userHostAddress)
        {
            // Only served when the configured logon method is integrated Windows authentication.
            // The certificate controller requires a different value, and only one logon method is
            // configured, so at most one of the two controllers answers.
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
        [CompatibleLogonMethods(LogonMethodValue.sson)]
        [LocalIntegratedWindowsAuthenticationRequired]
        [PnaGatewayFilter]
        public ActionResult Launch(
            [ModelBinder(typeof(PnaProtocolXmlModelBinder))] TPNAgentResourceRequest xmlMessage,
            [ModelBinder(typeof(Mvc.ModelBinders.ClientAddressModelBinder))] string userHostAddress)
        {
            // Resolves to the protected three-parameter base Launch, not to this action.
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
        [CompatibleLogonMethods(LogonMethodValue.sson)]
        [LocalIntegratedWindowsAuthenticationRequired]
        public async Task<ActionResult> DesktopControl(
            [ModelBinder(typeof(MachineProtocolXmlModelBinder))] TRequestPowerOffMachine xmlMessage,
            [ModelBinder(typeof(Mvc.ModelBinders.ClientAddressModelBinder))] string userHostAddress)
        {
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
        [CompatibleLogonMethods(LogonMethodValue.sson)]
        [LocalIntegratedWindowsAuthenticationRequired]
        public async Task<ActionResult> Reconnect(
            [ModelBinder(typeof(NFuseProtocolXmlModelBinder))] TRequestReconnectSessionData xmlMessage,
            [ModelBinder(typeof(Mvc.ModelBinders.ClientAddressModelBinder))] string userHostAddress)
        {
            var result =
                await this.ReconnectAsync(xmlMessage, userHostAddress, () => this.GetLogic(userHostAddress));
            return result;
        }

        /// <summary>
        /// Reads RequestUserIdentity, which nothing in this class sets. Every action here carries
        /// LocalIntegratedWindowsAuthenticationRequired, and a new action should too.
        /// </summary>
        private PnaResourcesLogic GetLogic(string detectedClientAddress)
        {
            // The token is built from the Windows identity alone, unlike the certificate path,
            // which passes name, domain, SID and groups.
            var accessToken = PnaResourceUtilities.GetAccessToken(this.RequestUserIdentity);
            // The same per-request logic construction as the certificate controller, so both share
            // the base class error handling.
            return new PnaResourcesLogic(this.ControllerContext, detectedClientAddress, accessToken, true);
        }

        /// <summary>
        /// Attribute arguments can only be constants, types or arrays, so a Tracer cannot be passed
        /// where the attribute is applied. This subclass supplies this assembly's tracer through
        /// its parameterless constructor.
        /// </summary>
        private class LocalIntegratedWindowsAuthenticationRequiredAttribute : IntegratedWindowsAuthenticationRequiredAttribute
        {
            public LocalIntegratedWindowsAuthenticationRequiredAttribute()
                : base(TraceHelper.Tracer)
            {
            }
        }
    }
}
