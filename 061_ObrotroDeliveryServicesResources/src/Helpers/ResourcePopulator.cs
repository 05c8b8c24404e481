using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using ImageMetaData = Obrotro.DeliveryServices.ResourcesCommon.Models.Images.ImageMetaData;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// Base class for resource populators, it provides helper methods to write into <see cref="ResourceDto"/>.
    /// </summary>
    [Localizable(false)]
    public abstract class ResourcePopulator : IResourcePopulator
    {
        /// <summary>
        /// The default name of action index.
        /// </summary>
        protected static readonly string IndexAction = "Index";
        /// <summary>
        /// The default name of image action.
        /// </summary>
        protected static readonly string ImageAction = "Image";
        /// <summary>
        /// The default name of icon action.
        /// </summary>
        protected static readonly string IconAction = "Ico";
        /// <summary>
        /// The default name of ica launch action.
        /// </summary>
        protected static readonly string LaunchIcaAction = "LaunchIca";
        /// <summary>
        /// The default name of rade launch action.
        /// </summary>
        protected static readonly string LaunchRadeAction = "LaunchRade";
        /// <summary>
        /// The default name of power off Vm action.
        /// </summary>
        protected static readonly string MachinePowerOffAction = "MachinePowerOff";
        /// <summary>
        /// The default name of assign desktop action.
        /// </summary>
        protected static readonly string AssignDesktopAction = "AssignDesktop";

        /// <summary>
        /// The key name of image depth used in <see cref="RouteValueDictionary"/>.
        /// </summary>
        protected static readonly string ImagesDepthKey = "depth";
        /// <summary>
        /// The key name of image size used in <see cref="RouteValueDictionary"/>.
        /// </summary>
        protected static readonly string ImagesSizeKey = "size";
        /// <summary>
        /// The key name of thumbprint used in <see cref="RouteValueDictionary"/>.
        /// </summary>
        protected static readonly string ThumbprintRouteKey = "thumbprint";
        /// <summary>
        /// The key name of resource id used in <see cref="RouteValueDictionary"/>.
        /// </summary>
        protected static readonly string IdRouteKey = "id";

        /// <summary>
        /// The default constructor of <see cref="ResourcePopulator"/>.
        /// </summary>
        /// <param name="controllerName">The default controllerName for any routes.</param>
        /// <param name="routeResolver">Resolver for calculating routes.</param>
        protected ResourcePopulator(string controllerName, IRouteResolver routeResolver)
        {
            // Both values are stored unchecked. A null resolver only fails later, when ActionUrl
            // is called.
            ControllerName = controllerName;
            RouteResolver = routeResolver;
        }

        /// <summary>
        /// Populates parts of the resources being built up.
        /// </summary>
        /// <param name="controllerContext">Context in which the controller is executing.</param>
        /// <param name="resourceInfos">Set of resources to be serialized.</param>
        /// <param name="resourcesDto">The object being used to serialise the resources.</param>
        public abstract void Populate(ControllerContext controllerContext, List<ResourceWrapper> resourceInfos, ResourcesDto resourcesDto);

        /// <summary>
        /// The default controller name for any routes.
        /// </summary>
        protected string ControllerName
        {
            get; private set;
        }

        /// <summary>
        /// Helper to resolve calls to controllers.
        /// </summary>
        protected IRouteResolver RouteResolver
        {
            get; private set;
        }

        /// <summary>
        /// IDisposable interface for any cleaning up.
        /// </summary>
        public virtual void Dispose()
        {
        }
        #region Static Utility Methods

        /// <summary>
        /// Set the Id of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected static void PopulateId(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetId(resourceInfo.Id);
        }

        /// <summary>
        /// Set the Type of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected static void PopulateType(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            // Resources flagged to be treated as applications are always reported with the
            // application type, whatever their own type is.
            var resourceType = resourceInfo.IsTreatAsAppResource ? "Obrotro.MPS.Application" : resourceInfo.ResourceType;
            resource.SetResourceType(resourceType);
        }

        /// <summary>
        /// Set the ClientTypes of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected static void PopulateClientTypes(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            // Documents always list "content" first, followed only by those client types that pass
            // IsApplicationClientType.
            if ("Obrotro.MPS.Document".Equals(resourceInfo.ResourceType))
            {
                var clientTypes = new List<string>() { "content" };
                var wingClientTypes = resourceInfo.ClientTypes;

                // A null or empty list from the wrapper leaves documents with just "content".
                if (!CollectionUtils.IsNullOrEmpty(wingClientTypes) && wingClientTypes.Any(ClientType.IsApplicationClientType))
                {
                    clientTypes.AddRange(wingClientTypes.Where(ClientType.IsApplicationClientType));
                }
                resource.SetClientTypes(clientTypes);
            }
            else if (resourceInfo.ClientTypes != null)
            {
                var clientTypes = resourceInfo.ClientTypes.ToList();
                // Ica30 is inserted only when Rdp is present without it, and at index 0, so it
                // precedes Rdp. For example, [Rdp] becomes [Ica30, Rdp].
                if (clientTypes.Contains(ClientTypes.Rdp) && !clientTypes.Contains(ClientTypes.Ica30))
                {
                    // Client type ordering is important for Receiver X1 clients and the RDP client-type has to appear after the ICA30 type.
                    clientTypes.Insert(0, ClientTypes.Ica30);
                }

                resource.SetClientTypes(clientTypes);
            }
        }

        /// <summary>
        /// Set the Title of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected static void PopulateName(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetTitle(resourceInfo.DisplayName);
        }

        /// <summary>
        /// Set the Path of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected static void PopulatePath(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetPath(resourceInfo.DisplayPath);
        }

        /// <summary>
        /// Set the Summary of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected static void PopulateDescription(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetSummary(resourceInfo.Description);
        }

        /// <summary>
        /// Set the PlaysFileTypes of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected static void PopulatePlaysFileExtensions(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            // A null FileTypesPlayer gives null play file types, and a null entry converts to a
            // null element.
            resource.SetPlaysFileTypes(ToList(resourceInfo.FileTypesPlayer, ConvertFileType));
        }

        /// <summary>
        /// Set the AggregatedResource of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected void PopulateAggregatedResource(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetAggregatedResource(resourceInfo.IsAggregatedResource);
        }

        /// <summary>
        /// Set the PublisherResourceId of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected void PopulatePublisherResourceId(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetPublisherResourceId(resourceInfo.PublisherResourceId);
        }

        /// <summary>
        /// Set the PublisherName of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected void PopulatePublisherName(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetPublisherName(resourceInfo.PublisherName);
        }

        /// <summary>
        /// Set the ShowOnDesktop of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected void PopulateShowOnDesktop(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetShowOnDesktop(resourceInfo.ShowOnDesktop);
        }

        /// <summary>
        /// Set the Startmenu of <see cref="ResourceDto"/> from <see cref="ResourceWrapper"/>.
        /// </summary>
        protected void PopulateStartmenu(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetShowOnStartmenu(resourceInfo.ShowOnStartmenu);
            resource.SetStartmenuRoot(resourceInfo.StartmenuRoot);
            resource.SetStartmenuPath(resourceInfo.StartmenuPath);
        }

        /// <summary>
        /// Create a <see cref="FileTypeDto"/> from <see cref="FileTypePlayer"/>.
        /// </summary>
        protected static FileTypeDto ConvertFileType(FileTypePlayer fileType)
        {
            // Returns null for a null input, so a list conversion keeps null entries in place
            // instead of throwing.
            if (fileType == null)
            {
                return null;
            }

            // Extension and mime type lists are cloned, but Parameters is assigned as the same
            // reference.
            return new FileTypeDto
            {
                Name = fileType.Name,
                Description = fileType.Description,
                FileExtensions = CopyUtilities.CloneList(fileType.FileExtensions),
                MimeTypes = CopyUtilities.CloneList(fileType.MimeTypes),
                Parameters = fileType.Parameters,
                IsDefault = fileType.IsDefault
            };
        }

        /// <summary>
        /// Create a <see cref="ImageDataDto"/> from <see cref="ImageMetaData"/>.
        /// </summary>
        protected static ImageDataDto ConvertImage(ImageMetaData imageMetaData)
        {
            if (imageMetaData == null)
            {
                return null;
            }

            // Only size and colour depth are carried across. Other metadata is dropped.
            return new ImageDataDto
            {
                Size = imageMetaData.Size,
                Depth = imageMetaData.ColorDepth,
            };
        }

        /// <summary>
        /// Create a <see cref="ImageFormatDto"/> from <see cref="ImageFormat"/>.
        /// </summary>
        protected static ImageFormatDto ConvertImage(ImageFormat imageFormat)
        {
            switch (imageFormat)
            {
                case ImageFormat.Bmp24Rdp:
                    return ImageFormatDto.Bmp;
                case ImageFormat.Png:
                    return ImageFormatDto.Png;
                case ImageFormat.Ico:
                    return ImageFormatDto.Ico;
                // Any format without its own case falls back to Bmp, so adding an ImageFormat
                // value without a case here reports it as Bmp.
                default:
                    return ImageFormatDto.Bmp;
            }
        }

        ///<summary>
        /// This method generates the hint text that is required by the gatepost.hosted controller to resolve a URI.
        ///</summary>
        /// <param name="controllerName"> This is the name of the controller in the route.</param>
        /// <param name="actionName">Action name.</param>
        /// <param name="additionalValues">Values for the key names specified. Must have the same order of key-value pairs specified in the <see cref="RouteValueDictionary"/>. For example, the controller and action names will be the first two key-value parings given to this method and the order should match the RouteValueDictionary.</param>
        /// <returns>The hint text that is required by the gatepost.hosted controller to resolve a URI.</returns>
        protected static string CreateActionHint(string controllerName, string actionName, params string[] additionalValues)
        {
            // The hint is made of dot-joined parts. For example, ("Resources", "Image", "32",
            // "24") gives "Resources.Image.32.24", and no additional values gives
            // "Resources.Image".
            var additionalValuesString = string.Empty;
            if (additionalValues != null && additionalValues.Length > 0)
            {
                additionalValuesString = "." + String.Join(".", additionalValues);
            }
            return String.Format("{0}.{1}{2}", controllerName, actionName, additionalValuesString);
        }
        #endregion

        /// <summary>
        /// This method can use a <see cref="RouteResolver"/> to resolve the specified route.
        /// </summary>
        /// <param name="values">A <see cref="RouteValueDictionary"/> containing enough info to resolve a specified route.</param>
        /// <param name="hint">The hint text used for resolving the actual URI used by the specified route.</param>
        /// <returns>The resolved route as a URL string.</returns>
        protected string ActionUrl(RouteValueDictionary values, string hint)
        {
            // Resolution depends wholly on the injected resolver, with the hint passed through
            // unchanged.
            return RouteResolver.ResolveRoute(values, hint);
        }

        /// <summary>
        /// This method can use a <see cref="RouteResolver"/> to resolve the specified route.
        /// </summary>
        /// <param name="values">A RouteValueDictionary containing enough info to resolve a specified route </param>
        /// <param name="hint"> The hint text used for resolving the actual URI used by the specified route.</param>
        /// <returns>The resolved route as a URL string. </returns>
        protected string ActionUrl(IDictionary<string, object> values, string hint)
        {
            return ActionUrl(RouteValueUtilities.CreateActionRouteValues(values), hint);
        }

        /// <summary>
        /// This method can use a <see cref="RouteResolver"/> to resolve the specified route.
        /// </summary>
        /// <param name="controller">Controller name to generate a corresponding URL for</param>
        /// <param name="action">Action name to generate a corresponding URL for</param>
        /// <param name="hint">The hint text used for resolving the actual URI used by the specified route.</param>
        /// <returns>The resolved route as a URL string.</returns>
        protected string ActionUrl(string controller, string action, string hint)
        {
            // Builds a dictionary holding only the controller and action, so routes needing other
            // values such as id cannot be resolved through this overload.
            return ActionUrl(RouteValueUtilities.CreateActionRouteValues(controller, action), hint);
        }

        #region Conversion helpers
        /// <summary>
        /// Converts a sequence to a list, or returns null if the sequence is null.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the collection.</typeparam>
        /// <param name="values">Enumerable collection of values</param>
        /// <returns>A list containing the values, or null if the values were null</returns>
        protected static List<T> ToList<T>(IEnumerable<T> values)
        {
            // Passes null through rather than returning an empty list, so callers can tell a
            // missing list from an empty one.
            return values?.ToList();
        }

        /// <summary>
        /// Converts a sequence to a list, or returns null if the sequence is null.
        /// </summary>
        /// <typeparam name="T1">The type of the elements in the given collection.</typeparam>
        /// <typeparam name="T2">The type to convert to.</typeparam>
        /// <param name="values">Enumerable collection of values</param>
        /// <param name="conversionFunction">A function providing the conversion logic</param>
        /// <returns>A list containing the values, or null if the values were null</returns>
        protected static List<T2> ToList<T1, T2>(IEnumerable<T1> values, Func<T1, T2> conversionFunction)
        {
            // The conversion runs eagerly here, so any exception from conversionFunction surfaces
            // at this call.
            return values?.Select(conversionFunction).ToList();
        }

        /// <summary>
        /// Converts a sequence to an array, or returns null if the sequence is null.
        /// </summary>
        /// <typeparam name="T1">The type of the elements in the given collection.</typeparam>
        /// <typeparam name="T2">The type to convert to.</typeparam>
        /// <param name="values">Enumerable collection of values</param>
        /// <param name="conversionFunction">A function providing the conversion logic</param>
        /// <returns>An array containing the values, or null if the values were null</returns>
        protected static T2[] ToArray<T1, T2>(IEnumerable<T1> values, Func<T1, T2> conversionFunction)
        {
            return values?.Select(conversionFunction).ToArray();
        }
        #endregion
    }
}
