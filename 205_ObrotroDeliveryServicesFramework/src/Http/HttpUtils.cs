namespace Obrotro.DeliveryServices.Framework.Http
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Security.Principal;

    /// <summary>
    /// Grants, removes and reads accounts' access to HTTP URL prefixes (the URL reservations of
    /// http.sys), through the HTTP Server API.
    /// </summary>
    public static class HttpUtils
    {
        private const int HttpServiceConfigUrlAclInfo = 2;
        private const uint HTTP_INITIALIZE_CONFIG = 2;
        private const int HttpServiceConfigQueryExact = 0;
        private const int HttpServiceConfigQueryNext = 1;
        private const int NO_ERROR = 0;
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_NO_MORE_ITEMS = 259;

        /// <summary>
        /// Lets the account listen on the URL prefix. Accounts already reserved keep their access.
        /// </summary>
        public static void AddAccessToUrlPrefix(string urlPrefix, string account)
        {
            var sid = GetSid(account);
            Call(() =>
            {
                var existing = QueryUrlAcl(urlPrefix);
                if (existing == null)
                {
                    SetUrlAcl(urlPrefix, string.Format("D:(A;;GX;;;{0})", sid.Value));
                    return;
                }

                var descriptor = new RawSecurityDescriptor(existing);
                if (AcesOf(descriptor, sid).Any())
                {
                    Trace.WriteLine(string.Format("[HttpUtils] {0} already has access to {1}", account, urlPrefix));
                    return;
                }

                descriptor.DiscretionaryAcl.InsertAce(descriptor.DiscretionaryAcl.Count, new CommonAce(AceFlags.None, AceQualifier.AccessAllowed, GenericExecute, sid, false, null));
                DeleteUrlAcl(urlPrefix);
                SetUrlAcl(urlPrefix, descriptor.GetSddlForm(AccessControlSections.Access));
            });
        }

        /// <summary>
        /// Takes the account's access to the URL prefix away; the reservation goes when no account
        /// is left in it. A prefix or account that is not reserved is not an error.
        /// </summary>
        public static void RemoveAccessToUrlPrefix(string urlPrefix, string account)
        {
            var sid = GetSid(account);
            Call(() =>
            {
                var existing = QueryUrlAcl(urlPrefix);
                if (existing == null)
                {
                    Trace.WriteLine(string.Format("[HttpUtils] No reservation for {0}", urlPrefix));
                    return;
                }

                var descriptor = new RawSecurityDescriptor(existing);
                var aces = AcesOf(descriptor, sid).ToList();
                if (aces.Count == 0)
                {
                    return;
                }

                foreach (var ace in aces)
                {
                    for (int i = 0; i < descriptor.DiscretionaryAcl.Count; i++)
                    {
                        if (descriptor.DiscretionaryAcl[i] == ace)
                        {
                            descriptor.DiscretionaryAcl.RemoveAce(i);
                            break;
                        }
                    }
                }

                DeleteUrlAcl(urlPrefix);
                if (descriptor.DiscretionaryAcl.Count > 0)
                {
                    SetUrlAcl(urlPrefix, descriptor.GetSddlForm(AccessControlSections.Access));
                }
            });
        }

        /// <summary>
        /// True when the account has access to the URL prefix.
        /// </summary>
        public static bool QueryAccessToUrlPrexfix(string urlPrefix, string account)
        {
            var sid = GetSid(account);
            bool result = false;
            Call(() =>
            {
                var existing = QueryUrlAcl(urlPrefix);
                result = existing != null && AcesOf(new RawSecurityDescriptor(existing), sid).Any();
            });
            return result;
        }

        /// <summary>
        /// Every URL reservation, as prefix and security descriptor (SDDL).
        /// </summary>
        public static IDictionary<string, string> EnumerateAccessToUrlPrexfix()
        {
            var result = new Dictionary<string, string>();
            Call(() =>
            {
                for (uint token = 0; ; token++)
                {
                    var query = new HTTP_SERVICE_CONFIG_URLACL_QUERY { QueryDesc = HttpServiceConfigQueryNext, dwToken = token };
                    HTTP_SERVICE_CONFIG_URLACL_SET entry;
                    int error = Query(ref query, out entry);
                    if (error == ERROR_NO_MORE_ITEMS)
                    {
                        break;
                    }

                    Check(error);
                    result[entry.KeyDesc.pUrlPrefix] = entry.ParamDesc.pStringSecurityDescriptor;
                }
            });
            return result;
        }

        private const int GenericExecute = 0x20000000;

        private static IEnumerable<CommonAce> AcesOf(RawSecurityDescriptor descriptor, SecurityIdentifier sid)
        {
            return descriptor.DiscretionaryAcl == null
                ? Enumerable.Empty<CommonAce>()
                : descriptor.DiscretionaryAcl.OfType<CommonAce>().Where(ace => ace.SecurityIdentifier == sid).ToList();
        }

        private static SecurityIdentifier GetSid(string account)
        {
            if (string.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException("account");
            }

            return (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));
        }

        /// <summary>
        /// Runs the action between HttpInitialize and HttpTerminate.
        /// </summary>
        private static void Call(Action action)
        {
            var version = new HTTPAPI_VERSION { Major = 1, Minor = 0 };
            Check((int)HttpInitialize(version, HTTP_INITIALIZE_CONFIG, IntPtr.Zero));
            try
            {
                action();
            }
            finally
            {
                HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            }
        }

        /// <summary>
        /// The SDDL of the prefix's reservation, or null when it has none.
        /// </summary>
        private static string QueryUrlAcl(string urlPrefix)
        {
            var query = new HTTP_SERVICE_CONFIG_URLACL_QUERY { QueryDesc = HttpServiceConfigQueryExact, KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY { pUrlPrefix = urlPrefix } };
            HTTP_SERVICE_CONFIG_URLACL_SET entry;
            int error = Query(ref query, out entry);
            if (error == ERROR_FILE_NOT_FOUND)
            {
                return null;
            }

            Check(error);
            return entry.ParamDesc.pStringSecurityDescriptor;
        }

        private static int Query(ref HTTP_SERVICE_CONFIG_URLACL_QUERY query, out HTTP_SERVICE_CONFIG_URLACL_SET entry)
        {
            entry = new HTTP_SERVICE_CONFIG_URLACL_SET();
            int size = 0;
            uint error = HttpQueryServiceConfiguration(IntPtr.Zero, HttpServiceConfigUrlAclInfo, ref query, Marshal.SizeOf(query), IntPtr.Zero, 0, out size, IntPtr.Zero);
            if (error != ERROR_INSUFFICIENT_BUFFER)
            {
                return (int)error;
            }

            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                error = HttpQueryServiceConfiguration(IntPtr.Zero, HttpServiceConfigUrlAclInfo, ref query, Marshal.SizeOf(query), buffer, size, out size, IntPtr.Zero);
                if (error == NO_ERROR)
                {
                    entry = (HTTP_SERVICE_CONFIG_URLACL_SET)Marshal.PtrToStructure(buffer, typeof(HTTP_SERVICE_CONFIG_URLACL_SET));
                }

                return (int)error;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private static void SetUrlAcl(string urlPrefix, string sddl)
        {
            Trace.WriteLine(string.Format("[HttpUtils] Reserving {0} for {1}", urlPrefix, sddl));
            var entry = new HTTP_SERVICE_CONFIG_URLACL_SET
            {
                KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY { pUrlPrefix = urlPrefix },
                ParamDesc = new HTTP_SERVICE_CONFIG_URLACL_PARAM { pStringSecurityDescriptor = sddl }
            };
            Check((int)HttpSetServiceConfiguration(IntPtr.Zero, HttpServiceConfigUrlAclInfo, ref entry, Marshal.SizeOf(entry), IntPtr.Zero));
        }

        private static void DeleteUrlAcl(string urlPrefix)
        {
            Trace.WriteLine(string.Format("[HttpUtils] Deleting reservation {0}", urlPrefix));
            var entry = new HTTP_SERVICE_CONFIG_URLACL_SET { KeyDesc = new HTTP_SERVICE_CONFIG_URLACL_KEY { pUrlPrefix = urlPrefix } };
            Check((int)HttpDeleteServiceConfiguration(IntPtr.Zero, HttpServiceConfigUrlAclInfo, ref entry, Marshal.SizeOf(entry), IntPtr.Zero));
        }

        private static void Check(int error)
        {
            if (error != NO_ERROR)
            {
                throw new Win32Exception(error);
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct HTTPAPI_VERSION
        {
            public ushort Major;
            public ushort Minor;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct HTTP_SERVICE_CONFIG_URLACL_KEY
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pUrlPrefix;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct HTTP_SERVICE_CONFIG_URLACL_PARAM
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pStringSecurityDescriptor;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct HTTP_SERVICE_CONFIG_URLACL_SET
        {
            public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
            public HTTP_SERVICE_CONFIG_URLACL_PARAM ParamDesc;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct HTTP_SERVICE_CONFIG_URLACL_QUERY
        {
            public int QueryDesc;
            public HTTP_SERVICE_CONFIG_URLACL_KEY KeyDesc;
            public uint dwToken;
        }

        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpInitialize(HTTPAPI_VERSION version, uint flags, IntPtr reserved);

        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpTerminate(uint flags, IntPtr reserved);

        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpSetServiceConfiguration(IntPtr serviceHandle, int configId, ref HTTP_SERVICE_CONFIG_URLACL_SET configInformation, int configInformationLength, IntPtr overlapped);

        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpDeleteServiceConfiguration(IntPtr serviceHandle, int configId, ref HTTP_SERVICE_CONFIG_URLACL_SET configInformation, int configInformationLength, IntPtr overlapped);

        [DllImport("httpapi.dll", SetLastError = true)]
        private static extern uint HttpQueryServiceConfiguration(IntPtr serviceHandle, int configId, ref HTTP_SERVICE_CONFIG_URLACL_QUERY input, int inputLength, IntPtr output, int outputLength, out int returnLength, IntPtr overlapped);
    }
}
