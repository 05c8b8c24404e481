/*
 * Builds a config URL by joining the host base URL and the path with a single "/", whatever the
 * path starts with.
 */
namespace CommonLib.ToolsConifgService.Client
{
    class FunctionAppClient : ToolsConfigServiceClient
    {
        internal FunctionAppClient(Service.ToolsConfigServiceHost host) : base(host)
        {

        }

        protected override string getConfigUrl(string path)
        {
            return this.serviceHost.BaseUrl + "/" + path;
        }
    }
}
