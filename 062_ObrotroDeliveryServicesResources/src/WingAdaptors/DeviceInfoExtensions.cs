/*
 * Applies client details to a DeviceInfo. The detected-address overloads copy the address seen on
 * the request and quietly skip null or empty input. The supplied-data overloads set the device ID,
 * name and address from caller values, and a DeviceInfoException becomes a logged false. The
 * launch variants substitute the client name when no device ID is given, then take the same path.
 */
using com.obrotro.wing;
using Obrotro.DeliveryServices.Mvc;
using System.Web;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using PublicAPI.WingAPI;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class DeviceInfoExtensions
    {
        public static void UpdateWithDetectedClientAddress(this DeviceInfo deviceInfo, string detectedClientAddress)
        {
            // An empty address is ignored, so an earlier detected address is not replaced with
            // nothing.
            if (deviceInfo != null && !string.IsNullOrEmpty(detectedClientAddress))
                deviceInfo.setDetectedAddress(detectedClientAddress);
        }

        public static void UpdateWithDetectedClientAddress(this DeviceInfo deviceInfo, HttpRequestBase httpRequest)
        {
            // The address from GetClientAddress goes through the string overload, which drops an
            // empty value.
            if (deviceInfo != null && httpRequest != null)
                UpdateWithDetectedClientAddress(deviceInfo, httpRequest.GetClientAddress());
        }

        /// <summary>
        /// Returns true when nothing was rejected. The assignments run in order with no rollback,
        /// so if the name throws, an already-set device ID stays in place.
        /// </summary>
        public static bool UpdateWithSuppliedClientData(this DeviceInfo clientDeviceInfo, string clientAddress = null, string clientName = null, string deviceId = null)
        {
            try
            {
                // SetDeviceId throws an exception if the ID is an IP address. Stops dodgy clients from overriding the default behavior.
                // SetClientName throws an exception if the client name is an IP address. Stops dodgy clients from overriding the default behavior.

                if (!string.IsNullOrEmpty(deviceId))
                {
                    clientDeviceInfo.DeviceId = deviceId;
                }

                if (!string.IsNullOrEmpty(clientName))
                {
                    clientDeviceInfo.ClientName = clientName;
                }

                // An address that fails IP validation is never stored. A non-empty one is only
                // logged as a warning, and the method still returns true.
                if (HostnameUtilities.IsValidIpAddress(clientAddress))
                {
                    clientDeviceInfo.setSuppliedAddress(clientAddress);
                }
                else if (!string.IsNullOrEmpty(clientAddress))
                {
                    TraceHelper.Tracer.WriteWarning("Invalid client ip address supplied by client: '{0}'", clientAddress);
                }

                return true;
            }
            catch (DeviceInfoException dex)
            {
                TraceHelper.Tracer.WriteError("Invalid client device info supplied by the client: '{0}', ClientName: '{1}', DeviceID: '{2}'", dex.SourceIPAddress, dex.ClientName, dex.DeviceId);
                ResourcesLogger.LogInvalidClientDeviceInfo(dex);
            }

            return false;
        }

        public static bool UpdateWithSuppliedClientData(this DeviceInfo clientDeviceInfo, IClientParameters clientParameters)
        {
            // No parameters means nothing to apply, which counts as success.
            if (clientParameters == null)
                return true;

            return clientDeviceInfo.UpdateWithSuppliedClientData(clientParameters.ClientAddress, clientParameters.ClientName, clientParameters.DeviceId);
        }

        public static bool UpdateWithSuppliedClientDataForLaunch(this DeviceInfo clientDeviceInfo, string clientAddress, string clientName, string deviceId)
        {
            //for launch, the deviceId is used by Gateway for SessionSharingGroup.
            //if it is not set by the caller, use the client name instead.
            if (string.IsNullOrEmpty(deviceId))
                deviceId = clientName;

            // Example: deviceId null and clientName "PC01" sends "PC01" as both the client name
            // and the device ID.
            return clientDeviceInfo.UpdateWithSuppliedClientData(clientAddress, clientName, deviceId);
        }

        public static bool UpdateWithSuppliedClientDataForLaunch(this DeviceInfo clientDeviceInfo, IClientParameters clientParameters)
        {
            return clientDeviceInfo.UpdateWithSuppliedClientDataForLaunch(clientParameters.ClientAddress, clientParameters.ClientName, clientParameters.DeviceId);
        }
    }
}
