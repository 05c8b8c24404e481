/*
 * Base for the per-host config fetchers. Subclasses decide only how a path becomes a URL, and
 * GetConifgResult does the fetch and copies the status, body and error into a ToolsConifgResult.
 */
using System.Net;

namespace CommonLib.ToolsConifgService.Client
{
    public abstract class ToolsConfigServiceClient
    {
        public delegate int Delegate_GetWebContent(string url,out string text, out string errorString, IWebProxy iProxy);
        /// <summary>
        /// Static and shared by every client, so assigning another method here changes how every
        /// host fetches content.
        /// </summary>
        public static Delegate_GetWebContent GetWebContent = HttpUtility.GetWebContent;
        protected Service.ToolsConfigServiceHost serviceHost;
        protected abstract string getConfigUrl(string path);

        internal ToolsConfigServiceClient(Service.ToolsConfigServiceHost host)
        {
            serviceHost = host;
        }

        internal ToolsConifgResult GetConifgResult(string path, IWebProxy iProxy = null)
        {
            // Sets the TLS versions for the whole process to the ones this host accepts before
            // each fetch, so the last host used decides the setting.
            ServicePointManager.SecurityProtocol = this.serviceHost.SecurityProtocol;
            var result = new ToolsConifgResult();
            result.Url = getConfigUrl(path);
            string resp;
            string errorString;
            result.HttpStatusCode = GetWebContent(result.Url, out resp, out errorString, iProxy);
            result.Content = resp;
            result.ErrorString = errorString;
            return result;
        }
    }
}
