namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using System.Xml.Serialization;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;

    using com.obrotro.wing.core;

    using Diagnostics;

    using MachineControlProtocol;

    using NFuseProtocol;

    using PNAgentProtocol;

    using TRequestPowerOffMachine = MachineControlProtocol.TRequestPowerOffMachine;

    /// <summary>
    /// Common PNA resources controller code
    /// </summary>
    public abstract class BasePnaResourcesController : Controller, IGatewayStateHolder
    {
         /// <summary>
         /// One tracer shared by all instances and derived controllers.
         /// </summary>
         private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Gets or sets the Gateway state to use to determine request state with (e.g. TLS support)
        /// </summary>
        public GatewayState GatewayState { get; set; }

        /// <summary>
        /// Generate the enumeration response
        /// </summary>
        /// <param name="xmlMessage">the enumerate request</param>
        /// <param name="userHostAddress">the user's host address</param>
        /// <param name="logicCreator">the function to construct the PNA logic</param>
        /// <returns>Enumeration response</returns>
        protected async Task<ActionResult> EnumerateAsync(
            TRequestAppData xmlMessage,
            string userHostAddress,
            Func<PnaResourcesLogic> logicCreator)
        {
            // A null message gets a fixed error ID and no logic is created. The same check opens
            // every action below.
            if (xmlMessage == null)
            {
                return new PnaErrorResult { ErrorId = "CharlotteErrorOther" };
            }

            // The logic is built inside the try. Failures while constructing it, including
            // building the access token, therefore become error results rather than unhandled
            // exceptions.
            try
            {
                // Create a new PNA logic instance for this request.
                var logic = logicCreator();
                // Enumeration returns XML that is already serialized and is sent as is.
                var xmlString = await logic.EnumerateAsync(xmlMessage);
                // Sent without PnaContent, so the content type and encoding are the result type's
                // own defaults.
                return new PreSerializedXmlActionResult(xmlString);
            }
            catch (PnaResourcesException pnaEx)
            {
                // This catch must stay ahead of the general one. Its ErrorId is passed on to the
                // client.
                tracer.WriteError("PnaResourcesController: PnaResourcesException from enumerate {0}", pnaEx);
                return new PnaErrorResult { ErrorId = pnaEx.ErrorId };
            }
            catch (Exception ex)
            {
                // Anything else is traced and logged with the request, and the client gets a
                // default error result with no specific ID.
                tracer.WriteError("PnaResourcesController: Exception from enumerate {0}", ex);
                PnaResourcesLogger.EnumerateError(ex, xmlMessage);
                return new PnaErrorResult();
            }
        }

        /// <summary>
        /// Launch the user's application or desktop
        /// </summary>
        /// <param name="xmlMessage">The launch request.</param>
        /// <param name="userHostAddress">the user's host address</param>
        /// <param name="logicCreator">the function to construct the PNA logic</param>
        /// <returns>
        /// A .ica launch file to cause the Obrotro WorkspaceApp to launch the user's session.
        /// </returns>
        protected ActionResult Launch(TPNAgentResourceRequest xmlMessage, string userHostAddress, Func<PnaResourcesLogic> logicCreator)
        {
            if (xmlMessage == null)
            {
                return new PnaErrorResult { ErrorId = "CharlotteErrorOther" };
            }

            try
            {
                // Create a new PNA logic instance for this request.
                var logic = logicCreator();
                // Launch directives carry their own content type, which replaces the text/xml
                // default.
                var content = logic.GetLaunchDirectives(xmlMessage);
                return this.PnaContent(content.Directives, content.ContentType);
            }
            catch (PnaResourcesException pnaEx)
            {
                tracer.WriteError("PnaResourcesController: PnaResourcesException from launch {0}", pnaEx);
                var errorResult = new PnaErrorResult { ErrorId = pnaEx.ErrorId };
                // Headers attached to the exception are copied onto the error response.
                errorResult.AdditionalHeaders.AddAll(pnaEx.AdditionalHeaders);
                return errorResult;
            }
            catch (Exception ex)
            {
                tracer.WriteError("PnaResourcesController: Exception from launch {0}", ex);
                PnaResourcesLogger.LaunchError(ex, xmlMessage);
                return new PnaErrorResult();
            }
        }

        /// <summary>
        /// Determine that the XML message actually contains a TRequestPowerOffMachine as the body
        /// </summary>
        /// <param name="xmlMessage">the XML message</param>
        /// <param name="userHostAddress">the user's host address</param>
        /// <param name="logicCreator">the function to construct the PNA logic</param>
        /// <returns>XML response</returns>
        protected async Task<ActionResult> DesktopControlAsync(TRequestPowerOffMachine xmlMessage, string userHostAddress, Func<PnaResourcesLogic> logicCreator)
        {
            if (xmlMessage == null)
            {
                return new PnaErrorResult { ErrorId = "CharlotteErrorOther" };
            }

            try
            {
                var logic = logicCreator();
                var xmlResult = await logic.DesktopControlAsync(xmlMessage);
                return this.PnaContent(xmlResult);
            }
            catch (PnaResourcesException pnaEx)
            {
                tracer.WriteError("PnaResourcesController: PnaResourcesException from desktop control {0}", pnaEx);
                var errorResult = new PnaErrorResult { ErrorId = pnaEx.ErrorId };
                errorResult.AdditionalHeaders.AddAll(pnaEx.AdditionalHeaders);
                return errorResult;
            }
            catch (Exception ex)
            {
                tracer.WriteError("PnaResourcesController: Exception from desktop control {0}", ex);
                // Each operation reports to its own logger method, with the request message
                // attached.
                PnaResourcesLogger.DesktopControlError(ex, xmlMessage);
                return new PnaErrorResult();
            }
        }

        /// <summary>
        /// Reconnect to an existing user session
        /// </summary>
        /// <param name="xmlMessage">The reconnect agent request message.</param>
        /// <param name="userHostAddress">Optional host address passed via the new legacy web service layer.</param>
        /// <param name="logicCreator">The function to construct the PNA logic</param>
        /// <returns>
        /// The reconnect agent response message telling the Obrotro Workspace App how to reconnect to the session.
        /// </returns>
        protected async Task<ActionResult> ReconnectAsync(TRequestReconnectSessionData xmlMessage, string userHostAddress, Func<PnaResourcesLogic> logicCreator)
        {
            if (xmlMessage == null)
            {
                return new PnaErrorResult { ErrorId = "CharlotteErrorOther" };
            }

            try
            {
                var logic = logicCreator();
                var xmlResult = await logic.SessionReconnect(xmlMessage);
                // Returned through PnaContent, so it goes out as UTF-8 text/xml.
                return this.PnaContent(xmlResult);
            }
            catch (PnaResourcesException pnaEx)
            {
                tracer.WriteError("PnaResourcesController: PnaResourcesException from session reconnect {0}", pnaEx);
                var errorResult = new PnaErrorResult { ErrorId = pnaEx.ErrorId };
                errorResult.AdditionalHeaders.AddAll(pnaEx.AdditionalHeaders);
                return errorResult;
            }
            catch (Exception ex)
            {
                tracer.WriteError("PnaResourcesController: Exception from session reconnect {0}", ex);
                PnaResourcesLogger.SessionReconnectError(ex, xmlMessage);
                return new PnaErrorResult();
            }
        }

        /// <summary>
        /// Create a new PNA content result
        /// </summary>
        /// <param name="content">the PNA content</param>
        /// <param name="contentType">the content type</param>
        /// <returns>an action result</returns>
        private ActionResult PnaContent(string content, string contentType = "text/xml")
        {
            // Encoding is always UTF-8; only the content type varies between callers.
            var result =
                new PreSerializedXmlActionResult(content)
                {
                    ContentType = contentType,
                    ContentEncoding = Encoding.UTF8
                };
            return result;
        }
    }
}
