/*
 * Builds a config URL from the host base URL and the path, adding a "/" only when the path lacks
 * one, so "a.json" and "/a.json" give the same URL.
 */
using System;
using CommonLib.ToolsConifgService.Service;

namespace CommonLib.ToolsConifgService.Client
{
    class GalretiaSymServerClient : ToolsConfigServiceClient
    {
        internal GalretiaSymServerClient(ToolsConfigServiceHost host) : base(host)
        {

        }

        protected override string getConfigUrl(string path)
        {
            var url = this.serviceHost.BaseUrl;
            if (!path.StartsWith("/"))
            {
                url += "/";
            }
            url += path;
            return url;
        }
    }
}
