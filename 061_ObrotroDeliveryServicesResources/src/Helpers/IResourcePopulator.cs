/*
 * Populate receives the controller context, a list of ResourceWrapper entries and a ResourcesDto,
 * and every implementer must also be disposable.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    public interface IResourcePopulator : IDisposable
    {
        void Populate(ControllerContext controllerContext, List<ResourceWrapper> resourceInfos, ResourcesDto resourcesDto);
    }
}
