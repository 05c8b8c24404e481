using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// This class provide utilities methods used by <see cref="IResourcePopulator"/>.
    /// </summary>
    public static class ResourcePopulatorUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// This method creates a <see cref="ResourcesDto"/> object based on the specified info in a list of <see cref="ResourceWrapper"/> objects.
        /// </summary>
        /// <param name="controllerContext">Context object containing the info from the currently active controller.</param>
        /// <param name="populators">Resource populators to use</param>
        /// <param name="resourceWrappers">A list of <see cref="ResourceWrapper"/> objects that contains the required info for the list of resource objects in the <see cref="ResourcesDto"/>.</param>
        /// <returns>A <see cref="ResourcesDto"/> object with info specified in the ResourceWrapper objects.</returns>
        public static ResourcesDto ConvertResources(ControllerContext controllerContext, IEnumerable<IResourcePopulator> populators, IEnumerable<ResourceWrapper> resourceWrappers)
        {
            if (controllerContext == null) { throw new ArgumentNullException(nameof(controllerContext)); }
            if (populators == null) { throw new ArgumentNullException(nameof(populators)); }
            if (resourceWrappers == null) { throw new ArgumentNullException(nameof(resourceWrappers)); }

            try
            {
                // The wrappers are materialised once so every populator sees the same list and
                // count.
                var resourceInfoList = resourceWrappers.ToList();

                // One empty DTO is created per wrapper, so DTO i corresponds to wrapper i.
                // Populators rely on this index pairing when they fill fields.
                var resources = Enumerable.Range(1, resourceInfoList.Count)
                                          .Select(i => new ResourceDto())
                                          .ToList();

                var resourceDtos = new ResourcesDto(resources);

                // Populators run in enumeration order, and a later one can overwrite fields set by
                // an earlier one.
                foreach (var populator in populators)
                {
                    populator.Populate(controllerContext, resourceInfoList, resourceDtos);
                }

                return resourceDtos;
            }
            finally
            {
                // Populators are disposed whether conversion succeeds or throws. This enumerates
                // populators a second time, so a lazily built sequence would produce new instances
                // here.
                DisposePopulators(populators);
            }
        }

        /// <summary>
        /// This method creates a <see cref="ResourceDto"/> object based on the specified info in a <see cref="ResourceWrapper"/> object.
        /// </summary>
        /// <param name="controllerContext">Context object containing the info from the currently active controller.</param>
        /// <param name="populators">Resource populators to use</param>
        /// <param name="resourceWrapper">A <see cref="ResourceWrapper"/> object that contains the required info for the resource objects in the <see cref="ResourceDto"/>.</param>
        /// <returns>A <see cref="ResourceDto"/> object with info specified in the ResourceWrapper object.</returns>
        public static ResourceDto ConvertResource(ControllerContext controllerContext, IEnumerable<IResourcePopulator> populators, ResourceWrapper resourceWrapper)
        {
            if (controllerContext == null) { throw new ArgumentNullException(nameof(controllerContext)); }
            if (populators == null) { throw new ArgumentNullException(nameof(populators)); }
            if (resourceWrapper == null) { throw new ArgumentNullException(nameof(resourceWrapper)); }

            // Reuses the list path with a single wrapper, so the result is always at index 0.
            return ConvertResources(controllerContext, populators, new []{resourceWrapper}).Resources[0];
        }

        private static void DisposePopulators(IEnumerable<IResourcePopulator> populators)
        {
            foreach (var populator in populators)
            {
                // A failure while disposing one populator is only traced, so the remaining
                // populators are still disposed and no earlier exception is masked.
                try
                {
                    populator.Dispose();
                }
                catch (Exception e)
                {
                    Tracer.WriteWarning("Error disposing of populator: {0}", e);
                }
            }
        }
    }
}
