using MachineControlProtocol;
using PNAgentProtocol;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    /// <summary>
    /// Controller to be used for PNA Protocol requests.
    /// </summary>
    public interface IPnaController
    {
        /// <summary>
        /// Enumerates from the farm.
        /// </summary>
        /// <param name="xmlMessage">Request containing session information.</param>
        /// <param name="userHostAddress">Remote host address the http requests is originating from.</param>
        /// <returns>Async action result.</returns>
        Task<ActionResult> Enumerate(NFuseProtocol.TRequestAppData xmlMessage, string userHostAddress);

        /// <summary>
        /// Launch a resource.
        /// </summary>
        /// <param name="xmlMessage">Request containing session info.</param>
        /// <param name="userHostAddress">Remote host address the http requests is originating from.</param>
        /// <returns>Action result.</returns>
        ActionResult Launch(TPNAgentResourceRequest xmlMessage, string userHostAddress);

        /// <summary>
        /// Request the shutdown or reset of a desktop.
        /// </summary>
        /// <param name="xmlMessage">Request containing session info.</param>
        /// <param name="userHostAddress">Remote host address the http requests is originating from.</param>
        /// <returns>Async action result.</returns>
        Task<ActionResult> DesktopControl(TRequestPowerOffMachine xmlMessage, string userHostAddress);

        /// <summary>
        /// Requests clients reconnect to a session.
        /// Used in session sharing scenarios: multiple main windows.
        /// </summary>
        /// <param name="xmlMessage">Request containing session info.</param>
        /// <param name="userHostAddress">Remote host address the http requests is originating from.</param>
        /// <returns>Async action result.</returns>
        Task<ActionResult> Reconnect(NFuseProtocol.TRequestReconnectSessionData xmlMessage, string userHostAddress);
    }
}
