/*
 * Packs the session-related properties of a resource into one string and rebuilds a resource from
 * such a string. Each entry in the Properties table pairs a short name with a getter and a setter.
 * Serialize walks the table in order and writes each non-null getter value as "name=value"
 * followed by a tab, then passes the whole string through IdSanitiser. Deserialize reverses the
 * sanitising step, splits the string on tabs and uses Lookup to call the setter for each name it
 * recognises. Bools, nullable bools, arrays and cookies each have a paired To/From helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using InternalAPI.MPSSourceApi;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Serializes the session related properties of a resource into a sanitised string, and restores them again.
    /// </summary>
    public static class SessionResourceSerializer
    {
        private const char PropertySeparator = '\t';

        private const char NameValueSeparator = '=';

        private const char ArraySeparator = '\u0007';

        private const char CookieFieldSeparator = '\u0008';

        private const string TrueValue = "T";

        private const string FalseValue = "F";

        /// <summary>
        /// Getters return null to leave a property out of the output, so that property keeps its
        /// ResourceImpl default after a round trip. Names must be unique, or building Lookup fails.
        /// </summary>
        private static readonly List<PropertyData> Properties = new List<PropertyData>
        {
            new PropertyData("ID", r => r.GetId(), (r, v) => r.SetId(v)),
            new PropertyData("IDAS", r => r.GetIdAtSource(), (r, v) => r.SetIdAtSource(v)),
            new PropertyData("NOS", r => r.GetNameOfSource(), (r, v) => r.SetNameOfSource(v)),
            new PropertyData("DN", r => r.GetDisplayName(), (r, v) => r.SetDisplayName(v)),
            new PropertyData("PN", r => r.GetPublisherName(), (r, v) => r.SetPublisherName(v)),
            new PropertyData("SSLE", r => FromBool(r.GetSslEnabled()), (r, v) => r.SetSslEnabled(ToBool(v))),
            new PropertyData("HCHA", r => FromNullableBool(r.GetHasClientHostedApps()), (r, v) => r.SetHasClientHostedApps(ToNullableBool(v))),
            new PropertyData("URTWIM", r => FromNullableBool(r.GetUseRTWIMode()), (r, v) => r.SetUseRTWIMode(ToNullableBool(v))),
            new PropertyData("UCB", r => FromNullableBool(r.GetUseConnectionBar()), (r, v) => r.SetUseConnectionBar(ToNullableBool(v))),
            new PropertyData("AID", r => FromBool(r.GetAppIsDesktop()), (r, v) => r.SetAppIsDesktop(ToBool(v))),
            new PropertyData("DCPO", r => FromBool(r.GetDesktopCanPowerOff()), (r, v) => r.SetDesktopCanPowerOff(ToBool(v))),
            new PropertyData("HID", r => r.GetHostId(), (r, v) => r.SetHostId(v)),
            new PropertyData("HIDT", r => r.GetHostIdType(), (r, v) => r.SetHostIdType(v)),
            new PropertyData("SID", r => r.GetSessionId(), (r, v) => r.SetSessionId(v)),
            new PropertyData("EL", r => SafeToString(r.GetEncryptionLevel()), (r, v) => r.SetEncryptionLevel(EncryptionLevel.fromString(v))),
            new PropertyData("CTS", r => FromClientTypes(r.GetAccessClientTypes()), (r, v) => r.SetAccessClientTypes(ToClientTypes(v))),
            new PropertyData("RTS", r => FromResourcesTypes(r.GetResourceTypes()), (r, v) => r.SetResourceTypes(ToResourceTypes(v))),
            new PropertyData("CCS", r => FromClientCookies(r.GetClientCookies()), (r, v) => r.SetClientCookies(ToClientCookies(v)))
        };

        /// <summary>
        /// Built once from Properties so that Deserialize can find a property's setter by name.
        /// </summary>
        private static readonly IDictionary<string, PropertyData> Lookup = Properties.ToDictionary(p => p.Name);

        public static string Serialize(Resource session)
        {
            // Each present property adds "NAME=value\t". For example, an ID of "x" and SSL enabled
            // give "ID=x\tSSLE=T\t" before sanitising.
            string serialized = "";
            foreach (PropertyData property in Properties)
            {
                string value = property.Getter(session);
                if (value != null)
                {
                    serialized += string.Format("{0}{1}{2}{3}", property.Name, NameValueSeparator, value, PropertySeparator);
                }
            }

            return IdSanitiser.GetSanitisedId(serialized);
        }

        public static Resource Deserialize(string sanitizedSerialized)
        {
            // A null input is treated as an empty string. If GetRawId returns null, the whole
            // result is null, not an empty resource.
            string serialized = IdSanitiser.GetRawId(sanitizedSerialized ?? "");
            if (serialized == null)
            {
                return null;
            }

            var resource = new ResourceImpl();
            // The trailing tab leaves an empty last segment. It has no '=', so IndexOf gives -1
            // and the segment is skipped.
            foreach (string pair in serialized.Split(PropertySeparator))
            {
                int separatorIndex = pair.IndexOf(NameValueSeparator);
                // The index must be greater than 0, which drops segments with an empty name. Only
                // the first '=' splits the pair, so a value may itself contain '='.
                if (separatorIndex > 0)
                {
                    string name = pair.Substring(0, separatorIndex);
                    PropertyData property;
                    // Unknown names are ignored, so entries from a longer property list still
                    // deserialize.
                    if (Lookup.TryGetValue(name, out property))
                    {
                        string value = pair.Substring(separatorIndex + 1);
                        property.Setter(resource, value);
                    }
                }
            }

            return resource;
        }

        private static bool ToBool(string stringValue)
        {
            // Any text other than "T", including "F" or an empty string, reads as false.
            return stringValue == TrueValue;
        }

        private static string FromBool(bool boolValue)
        {
            return boolValue ? TrueValue : FalseValue;
        }

        private static bool? ToNullableBool(string stringValue)
        {
            // An empty string restores null. FromNullableBool writes "" for null, so a null value
            // is still written as "NAME=" and comes back as null.
            return stringValue == "" ? (bool?)null : ToBool(stringValue);
        }

        private static string FromNullableBool(bool? boolValue)
        {
            return boolValue.HasValue ? FromBool(boolValue.Value) : "";
        }

        private static ClientCookie[] ToClientCookies(string stringValue)
        {
            return ToArray(stringValue, ToClientCookie);
        }

        private static string FromClientCookies(ClientCookie[] clientCookies)
        {
            return FromArray(clientCookies, FromClientCookie);
        }

        /// <summary>
        /// A serialized cookie must hold exactly three fields. If its name, value or target
        /// contains the cookie separator, the count changes and the method returns null.
        /// </summary>
        private static ClientCookie ToClientCookie(string serialized)
        {
            string[] fields = (serialized ?? "").Split(CookieFieldSeparator);
            if (fields.Length != 3)
            {
                return null;
            }

            return new ClientCookie(fields[0], fields[1], fields[2]);
        }

        private static string FromClientCookie(ClientCookie clientCookie)
        {
            return string.Format("{0}{3}{1}{3}{2}", clientCookie.Name, clientCookie.Value, clientCookie.Target, CookieFieldSeparator);
        }

        private static string[] ToResourceTypes(string stringValue)
        {
            return ToArray(stringValue, x => x);
        }

        private static string FromResourcesTypes(string[] resourceTypes)
        {
            return FromArray(resourceTypes, x => x);
        }

        private static ClientType[] ToClientTypes(string stringValue)
        {
            return ToArray(stringValue, ClientType.fromString);
        }

        private static string FromClientTypes(ClientType[] clientTypes)
        {
            return FromArray(clientTypes, ct => ct.ToString());
        }

        private static string FromArray<T>(T[] values, Func<T, string> serializer)
        {
            // A null array is written as "", and ToArray turns "" back into an empty array, not
            // null.
            return values != null ? string.Join(ArraySeparator.ToString(), values.Select(serializer)) : "";
        }

        private static T[] ToArray<T>(string stringValue, Func<string, T> deserializer) where T : class
        {
            // Without this check, splitting "" would give one empty element, which would then go
            // through the deserializer.
            if (stringValue == "")
            {
                return new T[0];
            }

            // The deserializer's results pass through WhereNotNull before the array is built. This
            // is where a null from ToClientCookie ends up.
            return stringValue.Split(ArraySeparator).Select(deserializer).WhereNotNull().ToArray();
        }

        /// <summary>
        /// Returns null for a missing value, so the "EL" property is left out of the output instead
        /// of being written empty.
        /// </summary>
        private static string SafeToString<T>(T value) where T : class
        {
            return value != null ? value.ToString() : null;
        }

        private class PropertyData
        {
            public PropertyData(string name, Func<Resource, string> getter, Action<Resource, string> setter)
            {
                Name = name;
                Getter = getter;
                Setter = setter;
            }

            public string Name { get; private set; }

            public Func<Resource, string> Getter { get; private set; }

            public Action<Resource, string> Setter { get; private set; }
        }
    }
}
