using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro.DeliveryServices.Security.Authentication
{
    public static class TranslateSamToUpn
    {
        [DllImport("Secur32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern Boolean TranslateName(string lpAccountName, EXTENDED_NAME_FORMAT AccountNameFormat, EXTENDED_NAME_FORMAT DesiredNameFormat, StringBuilder lpTranslatedName, ref UInt32 nSize);

        [Flags]
        enum EXTENDED_NAME_FORMAT : int
        {
            NameUnknown = 0,
            NameFullyQualifiedDN = 1,
            NameSamCompatible = 2,
            NameDisplay = 3,
            NameUniqueId = 6,
            NameCanonical = 7,
            NameUserPrincipal = 8,
            NameCanonicalEx = 9,
            NameServicePrincipal = 10,
            NameDnsDomain = 12
        }
        public static string Translate(this string samName)
        {
            // The buffer's capacity is passed to TranslateName as its size in characters through
            // the ref argument.
            StringBuilder userPrincipalName = new StringBuilder(1024);
            UInt32 outputLength = (UInt32)userPrincipalName.Capacity;
            if (TranslateName(samName, EXTENDED_NAME_FORMAT.NameSamCompatible, EXTENDED_NAME_FORMAT.NameUserPrincipal, userPrincipalName, ref outputLength))
            {
                return userPrincipalName.ToString();
            }

            if (TranslateName(samName, EXTENDED_NAME_FORMAT.NameSamCompatible, EXTENDED_NAME_FORMAT.NameCanonical, userPrincipalName, ref outputLength))
            {
                var domainSamName = userPrincipalName.ToString();
                if (domainSamName.EndsWith("/")) domainSamName = domainSamName.Substring(0, domainSamName.Length - 1);
                var parts = domainSamName.Split('/');
                return parts.Last() + "@" + parts.First();
            }
            // Both translations failed, so callers receive null rather than an exception.
            return null;
        }
    }
}
