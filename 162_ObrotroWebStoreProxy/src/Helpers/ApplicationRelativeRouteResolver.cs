using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Obrotro.Web.StoreProxy.Helpers
{
    /// <summary>
    /// Builds action URLs relative to the web application's root, as the client page resolves them.
    /// </summary>
    public interface IApplicationRelativeRouteResolver
    {
        string Action(string actionName, string controllerName, object routeValues);

        /// <summary>
        /// The action's URL with the id appended; the action's route is resolved once per resolver.
        /// </summary>
        string CachedAction(string actionName, string controllerName, string id);
    }

    public class ApplicationRelativeRouteResolver : IApplicationRelativeRouteResolver
    {
        private readonly Controller controller;
        private readonly Dictionary<string, string> actionPrefixes = new Dictionary<string, string>();

        public ApplicationRelativeRouteResolver(Controller controller)
        {
            this.controller = controller;
        }

        public string Action(string actionName, string controllerName, object routeValues)
        {
            return this.MakeRelative(this.controller.Url.Action(actionName, controllerName, routeValues));
        }

        public string CachedAction(string actionName, string controllerName, string id)
        {
            string key = controllerName + "/" + actionName;
            string prefix;
            if (!this.actionPrefixes.TryGetValue(key, out prefix))
            {
                prefix = this.MakeRelative(this.controller.Url.Action(actionName, controllerName)) + "/";
                this.actionPrefixes[key] = prefix;
            }
            return prefix + id;
        }

        private string MakeRelative(string url)
        {
            string applicationPath = this.controller.HttpContext.Request.ApplicationPath ?? "/";
            if (!applicationPath.EndsWith("/", StringComparison.Ordinal))
            {
                applicationPath += "/";
            }
            if (url != null && url.StartsWith(applicationPath, StringComparison.OrdinalIgnoreCase))
            {
                return url.Substring(applicationPath.Length);
            }
            return url;
        }
    }
}
