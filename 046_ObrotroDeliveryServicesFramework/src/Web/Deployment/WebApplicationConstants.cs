/*
 * Shared names for the web application feature: the class GUID used to look up its instances, the
 * keys into each instance's string data dictionary, and fixed values such as the default event
 * source and the config file name joined to the install directory.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment
{
    public static class WebApplicationConstants
    {
        public static readonly Guid WebApplicationClassID = new Guid("1a6f66d6-1128-4c79-ad96-a7a0589f2d58");

        public const string EventSourceKey = "EventSource";
        public const string AppPoolKey = "ApplicationPool";
        public const string SiteIDKey = "SiteID";
        public const string VirtualPathKey = "VirtualPath";
        public const string FriendlyName = "Friendly Name";
        public const string DirectoryKey = "Directory";
        public const string DefaultDocumentsKey = "DefaultDocuments";

        public const string WebApplicationNoun = "DSWebApplication";
        public const string DSEndpointsNoun = "DSEndpoints";

        public const string DefaultEventSource = "WebApplication";

        public const string WebConfigFile = "web.config";
    }
}
