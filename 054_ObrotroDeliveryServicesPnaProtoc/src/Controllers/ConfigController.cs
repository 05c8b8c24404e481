/*
 * Serves two endpoints of the PNA redirect module. Config reads the pnaRedirect section from the
 * service locator and redirects the client to its config.xml URL. PnAgentDtd returns the
 * PNAgent.dtd file from App_Data. A missing URL, or an IOException while building the file result,
 * yields 404 instead.
 */
using System.IO;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Controllers
{
    public class ConfigController : Controller
    {
        /// <summary>
        /// Sites config.xml entry point
        /// </summary>
        /// <returns></returns>
        public ActionResult Config()
        {
            PnaRedirectSection pnaSection =
                ServiceLocation.GetInstance<PnaRedirectSection>();
            string url = pnaSection.XmlConfigUrl;
            // Null and empty both count as missing, so there is no redirect target; the fault is
            // traced and logged, then answered with 404.
            if (string.IsNullOrEmpty(url))
            {
                TracerHelper.Tracer.WriteError("Missing or empty redirect config.xml url");
                PnaRedirectionLogger.MissingConfigUrlValue();
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }

            return Redirect(url);
        }

        /// <summary>
        /// Sites pnagent.dtd entry point
        /// </summary>
        /// <returns></returns>
        public ActionResult PnAgentDtd()
        {
            try
            {
                // Only an IOException raised in this call becomes 404; any other exception
                // propagates.
                return File(Server.MapPath("~/App_Data/PNAgent.dtd"), "application/xml-dtd; charset=UTF-8");
            }
            catch (IOException ioException)
            {
                TracerHelper.Tracer.WriteError("Error returning dtd content: {0}", ioException);
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
        }
    }
}
