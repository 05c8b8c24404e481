using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Static methods to manipulate PowerShell Objects
    /// </summary>
    public static class PowerShellObjectUtils
    {
        /// <summary>
        /// Gets boolean value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <returns>boolean value</returns>
        public static bool GetBoolMemberValue(this PSObject psObject, string memberName)
        {
            // The indexer returns null for an unknown name, so member.Value then throws. The
            // psObject argument must not be null either.
            var member = psObject.Members[memberName];
            return Convert.ToBoolean(member.Value);
        }

        /// <summary>
        /// Try getting boolean value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <param name="defaultValue">Default value, returned if not able to get the specified value from the object</param>
        /// <returns>Value</returns>
        public static bool GetBool(this PSObject psObject, string memberName, bool defaultValue = false)
        {
            // Only a missing member falls back to the default. A present member with a null value
            // converts to false.
            var member = psObject.Members[memberName];
            return member != null ? Convert.ToBoolean(member.Value) : defaultValue;
        }

        /// <summary>
        /// Gets integer value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <returns>integer value</returns>
        public static int GetIntMemberValue(this PSObject psObject, string memberName)
        {
            var member = psObject.Members[memberName];
            return Convert.ToInt32(member.Value);
        }

        /// <summary>
        /// Try getting Integer value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <param name="defaultValue">Default value, returned if not able to get the specified value from the object</param>
        /// <returns>Value</returns>
        public static int GetInt(this PSObject psObject, string memberName, int defaultValue = int.MinValue)
        {
            // The default is int.MinValue, so callers can tell "absent" apart from a real 0. A
            // present member with a null value gives 0.
            var member = psObject.Members[memberName];
            return member != null ? Convert.ToInt32(member.Value) : defaultValue;
        }

        /// <summary>
        /// Gets long value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <returns>long value</returns>
        public static long GetLongMemberValue(this PSObject psObject, string memberName)
        {
            var member = psObject.Members[memberName];
            return Convert.ToInt64(member.Value);
        }

        /// <summary>
        /// Try getting long value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <param name="defaultValue">Default value, returned if not able to get the specified value from the object</param>
        /// <returns>Value</returns>
        public static long GetLong(this PSObject psObject, string memberName, long defaultValue = long.MinValue)
        {
            // The default is long.MinValue, which marks an absent member.
            var member = psObject.Members[memberName];
            return member != null ? Convert.ToInt64(member.Value) : defaultValue;
        }

        /// <summary>
        /// Gets string value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <returns>string value</returns>
        public static string GetStringMemberValue(this PSObject psObject, string memberName)
        {
            object value;
            // A missing member gives null, while a present member with a null value gives an empty
            // string.
            return TryGetMemberValue(psObject, memberName, out value) ? Convert.ToString(value) : null;
        }

        /// <summary>
        /// Try getting string value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <returns>Value</returns>
        public static string GetString(this PSObject psObject, string memberName)
        {
            object value;
            return TryGetMemberValue(psObject, memberName, out value) ? Convert.ToString(value) : null;
        }

        /// <summary>
        /// Get member of specified type
        /// </summary>
        /// <typeparam name="T">Specifies the type of the member</typeparam>
        /// <param name="psObject">PS Objecte to get the member from</param>
        /// <param name="memberName">Name of the member</param>
        /// <returns>Specified type of object</returns>
        public static T GetMemberValue<T>(PSObject psObject, string memberName)
            where T : class
        {
            // The as cast turns a type mismatch into null, with no exception.
            return GetMemberValue(psObject, memberName) as T;
        }

        /// <summary>
        /// Get member object
        /// </summary>
        /// <param name="psObject">PS Objecte to get the member from</param>
        /// <param name="memberName">Name of the member</param>
        /// <returns>Specified type of object</returns>
        public static object GetMemberValue(this PSObject psObject, string memberName)
        {
            object value;
            return TryGetMemberValue(psObject, memberName, out value) ? value : null;
        }

        /// <summary>
        /// Try to get the member value of a PowerShell Object
        /// </summary>
        /// <param name="psObject">PS Objecte to get the member from</param>
        /// <param name="memberName">Name of the member</param>
        /// <param name="value">Member value</param>
        /// <returns>Boolean indicator of the result</returns>
        public static bool TryGetMemberValue(PSObject psObject, string memberName, out object value)
        {
            value = null;

            if (psObject == null)
            {
                return false;
            }

            // An unknown name returns null from the indexer rather than throwing.
            var member = psObject.Members[memberName];
            if (member == null)
            {
                return false;
            }

            // A member whose value is null still counts as found.
            value = member.Value;
            return true;
        }

        /// <summary>
        /// Get member values represented by the specified type
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">Name of the member</param>
        /// <returns>Sequence of values</returns>
        public static IEnumerable<T> GetMemberValues<T>(this PSObject psObject, string memberName)
        {
            object value;

            // Both a missing member and a null psObject end the sequence empty.
            if (!TryGetMemberValue(psObject, memberName, out value))
            {
                yield break;
            }

            // Only object[] values are expanded, and arrays of other element types give no items.
            var array = value as object[];
            if (array == null)
            {
                yield break;
            }

            foreach (var item in array)
            {
                // The cast is direct, so wrapped PSObject elements are not unwrapped and must
                // already be T.
                yield return (T)item;
            }
        }

        /// <summary>
        /// Convert to Enum and gets its value from PS Object
        /// </summary>
        /// <typeparam name="TEnum">Type of enum</typeparam>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">Member name</param>
        /// <returns>Value</returns>
        public static TEnum GetEnumValue<TEnum>(PSObject psObject, string memberName)
        {
            // A numeric string such as "2" also parses, and Enum.Parse accepts values that are not
            // defined in the enum.
            return (TEnum)Enum.Parse(typeof(TEnum), PowerShellObjectUtils.GetStringMemberValue(psObject, memberName));
        }

        /// <summary>
        /// Check if the return result is usable.
        /// </summary>
        /// <param name="results">The first argument to check</param>
        /// <returns>True if not null or no elements is null or based type is null</returns>
        public static bool HasResult(this Collection<PSObject> results)
        {
            // Only the first element is checked. Later null elements still pass through.
            bool hasResult = results != null && results.Count > 0 && results[0] != null;
            return hasResult;
        }

        public static X509Certificate2 GetCertificateMemberValue(this PSObject psObject, string memberName)
        {
            // Reads the raw member value, which may be a PSObject wrapper or the certificate
            // itself.
            var psCertificate = psObject.GetValue<object>(memberName);
            var unwrapPSCertificate = PowerShellObjectUtils.UnwrapIfRequired<X509Certificate2>(psCertificate);
            return unwrapPSCertificate;
        }

        /// <summary>
        /// Checks object and if it is PSObject returns its base object
        /// </summary>
        /// <typeparam name="T">Expected return value type</typeparam>
        /// <param name="objectOrPSObject">Contains original object or encapsulated in PS object</param>
        /// <returns>Extracted base return object</returns>
        public static T UnwrapIfRequired<T>(object objectOrPSObject) where T : class
        {
            // The base object is used only when it is a T. Otherwise the wrapper itself is tried
            // as a T below.
            var encapsulatedObject = objectOrPSObject as PSObject;
            if (encapsulatedObject != null && encapsulatedObject.BaseObject is T)
            {
                return (T)encapsulatedObject.BaseObject;
            }

            var baseObject = objectOrPSObject as T;
            return baseObject;
        }
    }
}
