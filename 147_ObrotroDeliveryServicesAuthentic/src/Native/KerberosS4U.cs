using System;
using System.Runtime.InteropServices;
using System.Text;
using static Obrotro.DeliveryServices.Authentication.Kerberos.Native.Authenticator;
using Obrotro.DeliveryServices.Security.Native;


namespace Obrotro.DeliveryServices.Authentication.Kerberos.Native
{
    /// <summary>
    /// Builds one unmanaged block holding a KERB_S4U_LOGON header followed by the UTF-16 text its
    /// string pointers refer to.
    /// </summary>
    public class KerberosS4U : IDisposable
    {
        #region Constructors
        
        /// <summary>
        /// A null clientRealm leaves the realm empty in the header. Any non-null value, even an
        /// empty one, takes the two-string path.
        /// </summary>
        public KerberosS4U(string userPrincipalName, string clientRealm = null)
        {
            if (clientRealm == null)
            {
                GetKerberosS4U(userPrincipalName);
            }
            else
            {
                GetKerberosS4U(userPrincipalName, clientRealm);
            }
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Layout is header then principal name bytes with no terminator. For "ab" the buffer is
        /// Size + 4 bytes.
        /// </summary>
        private void GetKerberosS4U(string userPrincipalName)
        {
            var userPrincipalNameLength = new UnicodeEncoding(false, false).GetBytes(userPrincipalName);
            BufferSize = (uint)(KERB_S4U_LOGON.Size + userPrincipalNameLength.Length);
            // The block is released only through Dispose, so callers must dispose this object.
            Handle = SafeHGlobalHandle.AllocHGlobal(BufferSize);
            var kerbS4UNoPacLogon = new KERB_S4U_LOGON
            {
                MessageType = KERB_LOGON_SUBMIT_TYPE.KerbS4ULogon,
                Flags = 0u,
                ClientUpn = new LSA_UNICODE_STRING()
                {
                    Length = (ushort)(userPrincipalName.Length * 2),
                    MaximumLength = (ushort)userPrincipalName.Length,
                    Buffer = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_S4U_LOGON.Size)
                },
                ClientRealm = new LSA_UNICODE_STRING()
            };
            // The header goes first so that the string copy fills the region right after it, which
            // is where ClientUpn.Buffer points.
            Marshal.StructureToPtr(kerbS4UNoPacLogon, Handle.DangerousGetHandle(), false);
            Marshal.Copy(userPrincipalNameLength, 0, kerbS4UNoPacLogon.ClientUpn.Buffer, userPrincipalNameLength.Length);
        }

        /// <summary>
        /// Layout is header, principal name, realm. The realm offset is Size plus the principal
        /// name's byte count, so the two copies must keep this order of regions.
        /// </summary>
        private void GetKerberosS4U(string userPrincipalName, string clientRealm)
        {
            var userPrincipalNameLength = new UnicodeEncoding(false, false).GetBytes(userPrincipalName);
            var clientRealmLength = new UnicodeEncoding(false, false).GetBytes(clientRealm);
            // For principal "ab" and realm "XY" the buffer is Size + 8 bytes, and the realm starts
            // at offset Size + 4.
            BufferSize = (uint)(KERB_S4U_LOGON.Size + userPrincipalNameLength.Length + clientRealmLength.Length);
            Handle = SafeHGlobalHandle.AllocHGlobal(BufferSize);
            var kerbS4ULogon = new KERB_S4U_LOGON
            {
                MessageType = KERB_LOGON_SUBMIT_TYPE.KerbS4ULogon,
                Flags = 0u,
                ClientUpn = new LSA_UNICODE_STRING()
                {
                    Length = (ushort)(userPrincipalName.Length * 2),
                    MaximumLength = (ushort)userPrincipalName.Length,
                    Buffer = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_S4U_LOGON.Size)
                },
                ClientRealm = new LSA_UNICODE_STRING()
                {
                    Length = (ushort)(clientRealm.Length * 2),
                    MaximumLength = (ushort)clientRealm.Length,
                    Buffer = new IntPtr(Handle.DangerousGetHandle().ToInt64() + KERB_S4U_LOGON.Size + userPrincipalNameLength.Length)
                }
            };
            Marshal.StructureToPtr(kerbS4ULogon, Handle.DangerousGetHandle(), false);
            Marshal.Copy(userPrincipalNameLength, 0, kerbS4ULogon.ClientUpn.Buffer, userPrincipalNameLength.Length);
            Marshal.Copy(clientRealmLength, 0, kerbS4ULogon.ClientRealm.Buffer, clientRealmLength.Length);
        }

        #endregion

        #region Properties and Disposal

        public SafeHGlobalHandle Handle { get; private set; }

        public uint BufferSize { get; private set; }

        /// <summary>
        /// After this the stored string pointers no longer refer to valid memory.
        /// </summary>
        public void Dispose()
        {
            if (Handle != null)
            {
                Handle.Close();
            }
        }

        #endregion

        #region KERB_S4U_LOGON definitions

        //This structure is used to describe an S4U(logon) Into Kerberos. There are no flags to be used for this structure.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct KERB_S4U_LOGON
        {
            public KERB_LOGON_SUBMIT_TYPE MessageType;
            public uint Flags;
            public LSA_UNICODE_STRING ClientUpn;
            public LSA_UNICODE_STRING ClientRealm;

            /// <summary>
            /// Measured once from the marshalled layout, so it changes with the process's pointer
            /// width.
            /// </summary>
            public static readonly int Size;

            static KERB_S4U_LOGON()
            {
                Size = Marshal.SizeOf(typeof(KERB_S4U_LOGON));
            }
        }

        #endregion
    }
}
