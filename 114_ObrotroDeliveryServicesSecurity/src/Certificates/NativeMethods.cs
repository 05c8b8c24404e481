namespace Obrotro.DeliveryServices.Security.Certificates
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The CryptoAPI calls and structures with which <see cref="SelfSignedCertificate"/> makes a key
    /// pair and a self-signed certificate.
    /// </summary>
    internal static class NativeMethods
    {
        public const uint PROV_RSA_AES = 24;
        public const uint CRYPT_EXPORTABLE = 0x00000001;
        public const uint AT_KEYEXCHANGE = 1;

        [StructLayout(LayoutKind.Sequential)]
        public struct SystemTime
        {
            public short Year;
            public short Month;
            public short DayOfWeek;
            public short Day;
            public short Hour;
            public short Minute;
            public short Second;
            public short Milliseconds;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CryptoApiBlob
        {
            public int DataLength;
            public IntPtr Data;

            public CryptoApiBlob(int dataLength, IntPtr data)
            {
                DataLength = dataLength;
                Data = data;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CryptKeyProviderInformation
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string ContainerName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string ProviderName;
            public uint ProviderType;
            public uint Flags;
            public uint ProviderParameterCount;
            public IntPtr ProviderParameters;
            public uint KeySpec;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CryptAlgorithmIdentifier
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pszObjId;
            public CryptoApiBlob Parameters;
        }

        /// <summary>
        /// Converts a DateTime, field by field, to the native SYSTEMTIME layout.
        /// </summary>
        public static SystemTime ToSystemTime(DateTime dateTime)
        {
            return new SystemTime
            {
                Year = (short)dateTime.Year,
                Month = (short)dateTime.Month,
                DayOfWeek = (short)dateTime.DayOfWeek,
                Day = (short)dateTime.Day,
                Hour = (short)dateTime.Hour,
                Minute = (short)dateTime.Minute,
                Second = (short)dateTime.Second,
                Milliseconds = (short)dateTime.Millisecond
            };
        }

        /// <summary>
        /// Throws the last Win32 error when a native call reports failure.
        /// </summary>
        public static void Check(bool nativeCallSucceeded)
        {
            if (!nativeCallSucceeded)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptAcquireContextW(out IntPtr providerContext, string container, string provider, uint providerType, uint flags);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptReleaseContext(IntPtr providerContext, uint flags);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptGenKey(IntPtr providerContext, uint algorithmId, uint flags, out IntPtr cryptKeyHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptDestroyKey(IntPtr cryptKeyHandle);

        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CertStrToNameW(uint certificateEncodingType, IntPtr x500, uint strType, IntPtr reserved, [Out] byte[] encoded, ref int encodedLength, out IntPtr errorString);

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern IntPtr CertCreateSelfSignCertificate(IntPtr providerHandle, ref CryptoApiBlob subjectIssuerBlob, uint flags, ref CryptKeyProviderInformation keyProviderInformation, ref CryptAlgorithmIdentifier signatureAlgorithm, ref SystemTime startTime, ref SystemTime endTime, IntPtr extensions);
    }
}
