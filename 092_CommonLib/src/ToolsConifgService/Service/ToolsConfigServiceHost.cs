/*
 * Describes one config server, with its type and host name as the only serialized members, and
 * derives its root path, base URL, allowed TLS versions and the client that fetches from it. The
 * root path reads the static ToolsConfigServiceProxy.ToolName, so that name must be set before
 * BaseUrl or a fetch is used.
 */
using CommonLib.ToolsConifgService.Client;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace CommonLib.ToolsConifgService.Service
{
    internal enum ToolsConfigServiceType
    {
        FunctionApp,
        GalretiaSymServer
    }
    [DataContract]
    public class ToolsConfigServiceHost
    {
        internal const string FunctionApp_Production_HostName = "toolsconfig.example";
        internal const string GalretiaSymServer_HostName = "symbols.example";

        [DataMember]
        internal ToolsConfigServiceType HostType
        {
            get;
            set;
        }
        [DataMember]
        internal string HostName
        {
            get;
            set;
        }
        /// <summary>
        /// On the symbol-server type, the listed tool names map to fixed folders and every other
        /// name goes under "/supportabilitytools/". The function-app type uses the lowercased name
        /// directly, so ToolName "Foo" gives "/foo".
        /// </summary>
        internal string RootPath
        {
            get
            {
                if (HostType == ToolsConfigServiceType.GalretiaSymServer)
                {
                    switch (ToolsConfigServiceProxy.ToolName.ToUpper())
                    {
                        case "RECEIVERDIAG":
                        case "CDFCONTROL":
                        case "HEALTHASSISTANT":
                            return "/tmfs";
                        case "LTSRASSISTANT":
                            return "/ltsrassistant";
                        case "SUPPORTABILITYPACK":
                            return "/supportabilitypack";
                        case "CITRIXOPTIMIZER":
                        case "MSILOGANALYZER":

                        default:
                            return "/supportabilitytools/" + ToolsConfigServiceProxy.ToolName.ToLower(); 
                    }
                }
                else
                {
                    return "/" + ToolsConfigServiceProxy.ToolName.ToLower();
                }
            }

        }
        internal string BaseUrl
        {
            get
            {
                return string.Format("https://{0}{1}", HostName, RootPath);
            }
        }
        internal SecurityProtocolType SecurityProtocol
        {
            get
            {
                if (HostType == ToolsConfigServiceType.GalretiaSymServer)
                {
                    // The symbol-server type also accepts TLS 1.0 and 1.1; the function-app type
                    // is limited to TLS 1.2.
                    return SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
                }
                else
                {
                    return SecurityProtocolType.Tls12;
                }
            }
        }
        ToolsConfigServiceClient client;
        /// <summary>
        /// Created on first use and then cached, with the client type chosen by HostType at that
        /// moment.
        /// </summary>
        internal ToolsConfigServiceClient Client
        {
            get
            {
                if (client == null)
                {
                    if (HostType == ToolsConfigServiceType.GalretiaSymServer)
                    {
                        client = new GalretiaSymServerClient(this);
                    }
                    else
                    {
                        client = new FunctionAppClient(this);
                    }
                }

                return client;
            }
        }
    }
}
