/*
 * Typed get and set helpers over a resource's attribute store, one pair per attribute key.
 * Extended client types are handled as a string list. The icon hash thumbprint, desktop host name
 * and desktop assignment type are single values. The single-value getters pass null as the default
 * for a missing attribute.
 */
using System.Collections.Generic;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class ResourceAttributeExtensions
    {
        #region Desktop Attributes

        public static string[] GetExtendedClientTypes(this Resource resource)
        {
            // Reads every value of the attribute as a string array, since a resource can list
            // several extended client types.
            return resource.GetAttributeValues<string>("Obrotro.MPS.AccessClientExtended");
        }

        public static void SetExtendedClientTypes(this Resource resource, IEnumerable<string> value)
        {
            resource.SetAttributeValues<string>("Obrotro.MPS.AccessClientExtended", value);
        }

        #endregion

        #region Resource Attributes

        public static string GetImageThumbprint(this Resource resource)
        {
            // Returns null when the resource has no thumbprint attribute.
            return resource.GetAttributeValue<string>("Obrotro.FullIconHash.Hmac", null);
        }

        public static void SetImageThumbprint(this Resource resource, string value)
        {
            resource.SetAttributeValue<string>("Obrotro.FullIconHash.Hmac", value);
        }

        public static string GetDesktopHostname(this Resource resource)
        {
            return resource.GetAttributeValue<string>("Obrotro.MPS.DesktopHostName", null);
        }

        public static void SetDesktopHostname(this Resource resource, string value)
        {
            resource.SetAttributeValue<string>("Obrotro.MPS.DesktopHostName", value);
        }

        public static DesktopAssignmentType GetDesktopAssignmentType(this Resource resource)
        {
            // Reads the assignment type as its typed value, with null passed as the default when
            // absent.
            return resource.GetAttributeValue<DesktopAssignmentType>("Obrotro.MPS.DesktopAssignmentType", null);
        }

        public static void SetDesktopAssignmentType(this Resource resource, DesktopAssignmentType value)
        {
            resource.SetAttributeValue<DesktopAssignmentType>("Obrotro.MPS.DesktopAssignmentType", value);
        }

        #endregion
    }
}
