using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Extensions to PowerShell Objects, static methods to manipulate them
    /// </summary>
    public static class PowerShellObjectExtensions
    {
        /// <summary>
        /// Tries to get boolean value from PowerShellObject
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">name of the member to get boolean value for</param>
        /// <returns>boolean value</returns>
        public static bool GetBoolValue(this PSObject psObject, string memberName)
        {
            // Throws NullReferenceException when the member is missing, because the underlying
            // call does not check for null. Use ContainsMember or GetBool for optional members.
            return PowerShellObjectUtils.GetBoolMemberValue(psObject, memberName);
        }

        /// <summary>
        /// Tries to get integer value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <returns>integer value</returns>
        public static int GetIntValue(this PSObject psObject, string memberName)
        {
            // Missing members throw. A null value converts to 0, and a non-numeric string throws
            // FormatException. Values outside the Int32 range throw OverflowException.
            return PowerShellObjectUtils.GetIntMemberValue(psObject, memberName);
        }

        /// <summary>
        /// Tries to get long value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <returns>long value</returns>
        public static long GetLongValue(this PSObject psObject, string memberName)
        {
            // Same rules as GetIntValue, but the conversion is to Int64.
            return PowerShellObjectUtils.GetLongMemberValue(psObject, memberName);
        }

        /// <summary>
        /// Convert to Enum and gets its value from PS Object 
        /// </summary>
        /// <typeparam name="TEnum">Type of Enum</typeparam>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">Member name</param>
        /// <returns>Value</returns>
        public static TEnum GetEnumValue<TEnum>(this PSObject psObject, string memberName)
        {
            // Matching of names is case-sensitive. A missing member gives a null string, and
            // Enum.Parse then throws ArgumentNullException.
            return PowerShellObjectUtils.GetEnumValue<TEnum>(psObject, memberName);
        }

        /// <summary>
        /// Tries to get string value
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">member name</param>
        /// <returns>string value</returns>
        public static string GetStringValue(this PSObject psObject, string memberName)
        {
            // Returns null for a null object or a missing member. A present member with a null
            // value gives an empty string through Convert.ToString.
            return PowerShellObjectUtils.GetStringMemberValue(psObject, memberName);
        }

        /// <summary>
        /// Try to get certificate
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">name of the member to get the certificate from</param>
        /// <returns>certificate or null if cant find member or certificate is null</returns>
        public static X509Certificate2 GetCertificateValue(this PSObject psObject, string memberName)
        {
            // Accepts either a raw X509Certificate2 or one wrapped in a PSObject, and returns null
            // otherwise.
            return PowerShellObjectUtils.GetCertificateMemberValue(psObject, memberName);
        }

        /// <summary>
        ///  Tries to get instance of specified type
        /// </summary>
        /// <typeparam name="T">Type of the member value</typeparam>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">Name of the member</param>
        /// <returns>Object of specified type</returns>
        public static T GetValue<T>(this PSObject psObject, string memberName)
            where T : class
        {
            // A member of a different type returns null, the same result as a missing member.
            return PowerShellObjectUtils.GetMemberValue<T>(psObject, memberName);
        }

        /// <summary>
        ///  Tries to get instance of specified type
        /// </summary>
        /// <typeparam name="T">Type of the member value</typeparam>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">Name of the member</param>
        /// <param name="parser">Parser routine</param>
        /// <returns>Object of specified type</returns>
        public static T GetValue<T>(this PSObject psObject, string memberName, Func<PSObject, T> parser)
            where T : class
        {
            // The member value is read as a PSObject, so an unwrapped value or a missing member
            // reaches the parser as null. The parser must handle null.
            var parseOject = PowerShellObjectUtils.GetMemberValue<PSObject>(psObject, memberName);
            return parser(parseOject);
        }

        /// <summary>
        /// Get sequence of values represented by the specified type
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">Name of the member</param>
        /// <returns>Sequence of values</returns>
        public static IEnumerable<T> GetValues<T>(this PSObject psObject, string memberName)
            where T : class
        {
            // Only object[] values produce items. Any other collection type yields nothing, and an
            // element that is not a T throws InvalidCastException during enumeration.
            return PowerShellObjectUtils.GetMemberValues<T>(psObject, memberName);
        }


        /// <summary>
        /// Tests if an object contains a member
        /// </summary>
        /// <param name="psObject">PowerShellObject</param>
        /// <param name="memberName">Name of the member</param>
        /// <returns>Boolean</returns>
        public static bool ContainsMember(this PSObject psObject, string memberName)
        {
            object value;

            // True when the member exists, even if its value is null, and false for a null
            // psObject.
            return PowerShellObjectUtils.TryGetMemberValue(psObject, memberName, out value);
        }
    }
}
