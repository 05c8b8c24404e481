using System.Web;
using com.obrotro.wing;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Shortcuts that apply client details to the device info held in the request's context,
    /// changing it in place.
    /// </summary>
    public static class RequestWrapperExtensions
    {
        /// <summary>
        /// Assumes request and its context are not null; a null address leaves the device info
        /// unchanged.
        /// </summary>
        public static void SetDetectedClientAddress(this IRequestWrapper request, string detectedClientAddress)
        {
            var clientDeviceInfo = request.Context.ClientDeviceInfo;
            clientDeviceInfo.UpdateWithDetectedClientAddress(detectedClientAddress);
        }

        public static void SetDetectedClientAddress(this IRequestWrapper request, HttpRequestBase httpRequest)
        {
            var clientDeviceInfo = request.Context.ClientDeviceInfo;
            clientDeviceInfo.UpdateWithDetectedClientAddress(httpRequest);
        }

        /// <summary>
        /// Returns false if the device info rejects the supplied values; a null clientParameters
        /// counts as success.
        /// </summary>
        public static bool SetClientDeviceInfo(this IRequestWrapper request, IClientParameters clientParameters)
        {
            var clientDeviceInfo = request.Context.ClientDeviceInfo;
            return clientDeviceInfo.UpdateWithSuppliedClientData(clientParameters);
        }

        public static bool SetClientDeviceInfo(this IRequestWrapper request, string clientAddress = null, string clientName = null, string deviceId = null)
        {
            // SetDeviceId throws an exception if the ID is an IP address. Stops dodgy clients from overriding the default behavior.
            // SetClientName throws an exception if the client name is an IP address. Stops dodgy clients from overriding the default behavior.
            var clientDeviceInfo = request.Context.ClientDeviceInfo;
            return clientDeviceInfo.UpdateWithSuppliedClientData(clientAddress, clientName, deviceId);
        }

        /// <summary>
        /// For launch, an empty device ID is replaced by the client name; clientParameters must not
        /// be null.
        /// </summary>
        public static bool SetLaunchClientDeviceInfo(this IRequestWrapper request, IClientParameters clientParameters)
        {
            var clientDeviceInfo = request.Context.ClientDeviceInfo;
            return clientDeviceInfo.UpdateWithSuppliedClientDataForLaunch(clientParameters);
        }

        /// <summary>
        /// Same as SetClientDeviceInfo, except that the client name stands in for a missing device
        /// ID.
        /// </summary>
        public static bool SetLaunchClientDeviceInfo(this IRequestWrapper request, string clientAddress = null, string clientName = null, string deviceId = null)
        {
            // SetDeviceId throws an exception if the ID is an IP address. Stops dodgy clients from overriding the default behavior.
            // SetClientName throws an exception if the client name is an IP address. Stops dodgy clients from overriding the default behavior.
            var clientDeviceInfo = request.Context.ClientDeviceInfo;
            return clientDeviceInfo.UpdateWithSuppliedClientDataForLaunch(clientAddress, clientName, deviceId);
        }

        public static string GetScope(this IRequestWrapper request)
        {
            return request.Context.ScopeInfo;
        }

        public static void SetScope(this IRequestWrapper request, string value)
        {
            request.Context.ScopeInfo = value;
        }

        public static AccessPrefs GetAccessPrefs(this IRequestWrapper request)
        {
            return request.Context.AccessPrefs;
        }
    }
}
