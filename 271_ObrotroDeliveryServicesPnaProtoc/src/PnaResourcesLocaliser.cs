using System;
using System.Security.Principal;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.PnaProtocol.Resources.Properties;

using MachineControlProtocol;

using NFuseProtocol;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>Localiser for Resource strings.</summary>
    public static class PnaResourcesLocaliser
    {
        #region Fields

        // The first 512 characters of XmlMarshallingFailure should be enough to debug marshalling failures. This helps eliminate the chance of accidentally
        // logging secrets, current and future, while the string is still long enough to be helpful for debugging.
        public const int XmlBodyLoggingLength = 512;

        #endregion

        /// <summary>Gets localised "Invalid section" message.</summary>
        public static string GetInvalidSectionMessage(string sectionName)
        {
            // A null section name is shown as "?" so the message still formats.
            return String.Format(Properties.Resources.InvalidSection, sectionName ?? "?");
        }

        /// <summary>Gets localised "XML Marshalling failure" message, include some text from the Xml body.</summary>
        public static string GetXmlMarshallingFailureMessage(Type marshallerType, string body)
        {
            // Only the first XmlBodyLoggingLength characters of the body go into the message; a
            // 2000-character body logs 512, a 100-character one logs all 100. A null marshaller
            // type or body throws here.
            return String.Format(Properties.Resources.XmlMarshallingFailure, marshallerType.FullName, body.Substring(0, Math.Min(body.Length, XmlBodyLoggingLength)));
        }

        /// <summary>Gets localised "XML Marshalling error" message.</summary>
        public static string GetXmlMarshallingError()
        {
            return Properties.Resources.XmlMarshallingError;
        }

        public static string GetEnumerateErrorMessage(TRequestAppData reqData, string username = null)
        {
            // The explicit username wins when given; otherwise the name comes from the request
            // credentials, which must then be non-null.
            return string.Format(Properties.Resources.EnumerateError, GetUsername(username, reqData.Credentials));
        }

        public static string GetLaunchErrorMessage(PNAgentProtocol.TPNAgentResourceRequest reqData)
        {
            // Unlike the other builders there is no username override, so the request credentials
            // must be present.
            return string.Format(Properties.Resources.LaunchError, reqData.Resource, reqData.Credentials.UserName);
        }

        public static string GetDesktopControlErrorMessage(MachineControlProtocol.TRequestPowerOffMachine reqData, string username = null)
        {
            return String.Format(Properties.Resources.DesktopControlError, reqData.MachineName, GetUsername(username, reqData.Credentials));
        }

        public static string GetSessionReconnectErrorMessage(NFuseProtocol.TRequestReconnectSessionData reqData, string username = null)
        {
            return String.Format(Properties.Resources.SessionReconnectError, GetUsername(username, reqData.Credentials));
        }

        private static string GetUsername(string username, NFuseProtocol.TCredentials credentials)
        {
            // Null, not empty, selects the credentials name; an empty string passed in is used as
            // it stands.
            return username == null ? credentials.UserName : username;
        }

        /// <summary>
        /// Overload for the machine control credentials type; returns Object but String.Format
        /// renders it the same way.
        /// </summary>
        private static Object GetUsername(string username, MachineControlProtocol.TCredentials credentials)
        {
            return username == null ? credentials.UserName : username;
        }

        public static string GetXmlMarshallingTypeErrorMessage(Type expectedType, Type actualType)
        {
            return String.Format(Properties.Resources.XmlMarshallingTypeError, expectedType.FullName, actualType.FullName);
        }

        public static string GetSmartAccessHttpHeaderErrorMessage()
        {
            return Properties.Resources.SmartAccessError;
        }
    }
}
