using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.DazzleResources.Contract;
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// The purpose of this class is to add a RequestScope to a life-cycle being supported by WorkflowActions
    /// </summary>
    public class RequestScopePopulator : ResourcesCommon.Web.Helpers.ResourcePopulator
    {
        /// <summary>
        /// Construct the request scope populator with its controller name and resolver as the baseclass does
        /// </summary>
        /// <param name="controllerName">The name of our controller</param>
        /// <param name="routeResolver">What we use to resolve urls</param>
        public RequestScopePopulator(string controllerName, IRouteResolver routeResolver)
            : base(controllerName, routeResolver)
        {

        }

        /// <summary>
        /// This function detects if the life-cycle request contained a scope and adds it to the urls in the response
        /// This is to support us knowing the scope later when the requests for actual resources arrive.
        /// Along the way we strip any urls for operations that would not give expected results given that the 
        /// control was given to the workflow in this lifecycle
        /// </summary>
        /// <param name="controllerContext">Passed in by baseclass, unused by us</param>
        /// <param name="resourceInfos">The resources received from wing after the initial API call</param>
        /// <param name="resourcesDto">The response we are preparing for the user</param>
        public override void Populate(ControllerContext controllerContext,
            List<ResourceWrapper> resourceInfos, ResourcesDto resourcesDto)
        {
            // If no resource carries a scope, the response is left exactly as the base populator
            // built it.
            if (resourceInfos.All(resourceInfo => string.IsNullOrEmpty(resourceInfo.RequestScope)))
            {
                return;
            }

            // Go through every resource info we received from wing and determine if a scope was present.
            var resources = resourcesDto.Resources;
            // Resources are matched by position, so resourcesDto.Resources must have the same
            // order as resourceInfos and at least as many items.
            for (int i = 0; i < resourceInfos.Count; i++)
            {
                var resourceInfo = resourceInfos[i];
                var resourceDto = resources[i];

                // See if we got a scope for this resource.
                var scope = resourceInfo.RequestScope;
                if (string.IsNullOrEmpty(scope))
                {
                    continue;
                }

                // Apply the scope to the urls provided for use in wings lifeCycle support in /Authenticate (passed in from the URL)
                UpdateUrlForScope(resourceDto.GetLink(), scope);
                UpdateUrlForScope(resourceDto.GetLaunchIca(), scope);

                // Strip the urls for all other stuff.
                resourceDto.SetRade(null);
                // For a scoped resource, RADE, power-off, workflow and subscription entries are
                // removed, leaving only the link and ICA launch.
                resourceDto.SetLaunchRade(null);
                resourceDto.SetMachinePowerOff(null);
                resourceDto.SetWorkflowEnabled(null);
                resourceDto.SetSubscriptionActions(null);
                resourceDto.SetSubscriptionData(null);
                resourceDto.SetSubscriptionId(null);
                resourceDto.SetSubscriptionStatus(null);
                resourceDto.SetSubscriptionQuestionUrl(null);
            }
        }

        /// <summary>
        /// Encode the scope to the target url as a RESTify request parameter.
        /// </summary>
        /// <param name="urlTypeDto">The url we are modifying</param>
        /// <param name="scope">The scope we want to add</param>
        private static void UpdateUrlForScope(UrlTypeDto urlTypeDto, string scope)
        {
            // A missing or empty URL is skipped, so no bare "?scope=" is ever produced.
            if (urlTypeDto == null || string.IsNullOrEmpty(urlTypeDto.Url))
            {
                return;
            }

            const string scopeParameterName = "scope";

            var url = urlTypeDto.Url;

            // Determine if RESTify already used.
            bool addedRESTParameter = url.Contains("?");

            // Add it.
            urlTypeDto.Url = url + (addedRESTParameter
                ? ('&' + scopeParameterName + '=' + HttpUtility.UrlEncode(scope))
                : ('?' + scopeParameterName + '=' + HttpUtility.UrlEncode(scope)));
        }
    }
}
