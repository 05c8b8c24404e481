/*
 * Builds a request wrapper for an MVC controller from the caller's device details, the
 * controller's claims principal and any gateway state, and stores it on the controller so it is
 * built at most once per controller. The three public overloads differ only in how device info is
 * assembled and whether the request counts as a launch, and they all funnel into one private
 * method. A null return means carry on, while an HttpStatusActionResult return is meant to be sent
 * back instead of running the action. Gateway state is read from IGatewayStateHolder, so anything
 * that sets it, such as GatewayFilterAttribute, must run before these calls or null is passed on.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Mvc;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.facadesupport;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    public static class RequestWrapperControllerUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// The client values default to null, and the device info is built lazily, only when no
        /// wrapper exists yet.
        /// </summary>
        public static ActionResult EnsureRequestWrapperConstructed(this BaseMvcController controller,
          string clientAddress = null, string clientName = null, string deviceId = null)
        {
            return controller.EnsureRequestWrapperConstructed(() => CreateDeviceInfo(controller.Request, clientAddress, clientName, deviceId), false);
        }

        public static ActionResult EnsureRequestWrapperConstructed(this BaseMvcController controller, IClientParameters clientParameters)
        {
            return controller.EnsureRequestWrapperConstructed(() => CreateDeviceInfo(controller.Request, clientParameters), false);
        }

        public static ActionResult EnsureRequestWrapperConstructedForLaunch(this BaseMvcController controller, IClientParameters clientParameters)
        {
            // The true flag marks the wrapper as a launch request, and device info is checked by
            // the launch-specific update instead.
            return controller.EnsureRequestWrapperConstructed(() => CreateDeviceInfoForLaunch(controller.Request, clientParameters), true);
        }

        /// <summary>
        /// The checks run in order: consumer interface (500), existing wrapper (null), device info
        /// (400), claims principal (500). Because the existing-wrapper check comes before invoking
        /// the creator, repeat calls on the same controller skip device parsing entirely.
        /// </summary>
        private static ActionResult EnsureRequestWrapperConstructed(this IController controller, Func<DeviceInfo> deviceInfoCreator, bool isLaunchRequest)
        {
            var requestWrapperConsumer = controller as IRequestWrapperConsumer;
            if (requestWrapperConsumer == null)
            {
                Tracer.WriteError("Controller missing or does not implement IRequestWrapperConsumer");

                return InternalServerError();
            }

            // A wrapper already present is kept unchanged, and the call reports success without
            // rebuilding it.
            if (requestWrapperConsumer.RequestWrapper != null)
            {
                return null;
            }

            var deviceInfo = deviceInfoCreator();
            // The creators return null when the supplied client data is rejected, which is treated
            // as a client error rather than a server fault.
            if (deviceInfo == null)
            {
                return BadRequest();
            }

            var claimsPrincipal = GetClaimsPrincipal(controller);
            if (claimsPrincipal == null)
            {
                return InternalServerError();
            }
            
            // Gateway state is optional, so controllers that do not implement IGatewayStateHolder
            // get a wrapper built with null gateway state.
            GatewayState gatewayState = null;
            var gatewayStateHolder = controller as IGatewayStateHolder;
            if (gatewayStateHolder != null)
            {
                gatewayState = gatewayStateHolder.GatewayState;
            }

            var wrapperFactory = ServiceLocation.GetInstance<IRequestWrapperFactory>();
            IRequestWrapper wrapper;
            // The cloud factory has its own Create overload that also takes the controller's cloud
            // customer data, while every other factory uses the interface method.
            if (wrapperFactory is CloudRequestWrapperFactory)
            {
                wrapper = ((CloudRequestWrapperFactory)wrapperFactory).Create(claimsPrincipal, deviceInfo, gatewayState, isLaunchRequest, (controller as ISFConfigConsumer).CloudCustomerData);
            }
            else
            {
                wrapper = wrapperFactory.Create(claimsPrincipal, deviceInfo, gatewayState, isLaunchRequest);
            }

            // Storing the wrapper here is what makes the early return above take effect on later
            // calls.
            requestWrapperConsumer.RequestWrapper = wrapper;

            return null;
        }

        private static HttpStatusActionResult InternalServerError()
        {
            return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
        }

        private static HttpStatusActionResult BadRequest()
        {
            return new HttpStatusActionResult(HttpStatusCode.BadRequest);
        }

        /// <summary>Use when clientParameters may be null, in which case we use the request properties.</summary>
        private static DeviceInfo CreateDeviceInfo(HttpRequestBase request, IClientParameters clientParameters)
        {
            var deviceInfo = new DeviceInfoImpl();

            // The address detected from the HTTP request is recorded first, and then the supplied
            // client data is applied. A false result from that update rejects the device.
            deviceInfo.UpdateWithDetectedClientAddress(request);
            if (deviceInfo.UpdateWithSuppliedClientData(clientParameters) == false)
            {
                return null;
            }

            return deviceInfo;
        }

        /// <summary>Use when all of the parameters are specified directly.</summary>
        private static DeviceInfo CreateDeviceInfo(HttpRequestBase request,
          string clientAddress, string clientName, string deviceId)
        {
            var deviceInfo = new DeviceInfoImpl();

            deviceInfo.UpdateWithDetectedClientAddress(request);
            if (deviceInfo.UpdateWithSuppliedClientData(clientAddress, clientName, deviceId) == false)
            {
                return null;
            }

            return deviceInfo;
        }

        private static DeviceInfo CreateDeviceInfoForLaunch(HttpRequestBase request, IClientParameters clientParameters)
        {
            var deviceInfo = new DeviceInfoImpl();

            deviceInfo.UpdateWithDetectedClientAddress(request);
            if (deviceInfo.UpdateWithSuppliedClientDataForLaunch(clientParameters) == false)
            {
                return null;
            }

            return deviceInfo;
        }

        private static IClaimsPrincipal GetClaimsPrincipal(IController controller)
        {
            // Each failure path writes a trace error and returns null, which the caller turns into
            // a 500 response.
            var auth = controller as IObneZoConsumer;
            if (auth == null)
            {
                Tracer.WriteError("Controller missing or does not implement IObneZoConsumer");
                return null;
            }

            var claimsPrincipal = auth.ClaimsPrincipal;
            if (claimsPrincipal == null)
            {
                Tracer.WriteError("No claims principal set for controller");
                return null;
            }

            return claimsPrincipal;
        }

        private static ICloudCustomer GetSfCloudCustomerData(IController controller)
        {
            // This follows the same pattern as GetClaimsPrincipal: it returns null with a trace
            // error when the interface is missing or has no data.
            var cloudCustomer = controller as ISFConfigConsumer;
            if (cloudCustomer == null)
            {
                Tracer.WriteError("Controller missing or does not implement ISFConfigConsumer");
                return null;
            }

            var cloudCustomerData = cloudCustomer.CloudCustomerData;

            if (cloudCustomerData == null)
            {
                Tracer.WriteError("No customer data set for controller");
                return null;
            }

            return cloudCustomerData;
        }
    }
}
