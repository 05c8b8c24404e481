namespace Obrotro.DeliveryServices.Security.Certificates.Configuration
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Security.Diagnostics;
    using Obrotro.DeliveryServices.Security.Properties;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    public static class Util
    {
        /// <summary>
        /// Matches enum names ignoring case. On null, empty or unknown input it returns false and
        /// leaves the output at its default. It relies on GetNames and GetValues returning the same
        /// order.
        /// </summary>
        public static bool TryParseStoreName(string storeName, out StoreName storeNameEnum)
        {
            var success = false;
            storeNameEnum = default(StoreName);

            if (!string.IsNullOrEmpty(storeName))
            {
                var storeNameStrings = Enum.GetNames(typeof(StoreName));
                var storeNames = Enum.GetValues(typeof(StoreName)) as StoreName[];
                if (storeNames != null)
                {
                    var i = 0;
                    while ((i < storeNames.Length) && !success)
                    {
                        if (string.Compare(storeName, storeNameStrings[i], StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            storeNameEnum = storeNames[i];
                            success = true;
                        }
                        else
                        {
                            ++i;
                        }
                    }
                }
            }

            return success;            
        }

        /// <summary>
        /// Same matching rules as TryParseStoreName, applied to StoreLocation.
        /// </summary>
        public static bool TryParseStoreLocation(string location, out StoreLocation storeLocation)
        {
            var success = false;
            storeLocation = default(StoreLocation);

            if (!string.IsNullOrEmpty(location))
            {
                var locationStrings = Enum.GetNames(typeof(StoreLocation));
                var locations = Enum.GetValues(typeof(StoreLocation)) as StoreLocation[];
                if (locations != null)
                {
                    var i = 0;
                    while ((i < locations.Length) && !success)
                    {
                        if (string.Compare(location, locationStrings[i], StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            storeLocation = locations[i];
                            success = true;
                        }
                        else
                        {
                            ++i;
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Gets a certificate from the supplied store.
        /// </summary>
        /// <param name="name">
        /// The store name where the certificate resides.
        /// </param>
        /// <param name="location">
        /// The store location where the certificate resides.
        /// </param>
        /// <param name="thumbprint">The certificate thumbprint to look for in the specified store.</param>
        /// <returns>A X509Certificate2 object, otherwise null.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if "thumbprint" is null.
        /// </exception>
        public static X509Certificate2 GetCertificate(StoreName name, StoreLocation location, string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }

            X509Certificate2 certificate;
            var certStore = new X509Store(name, location);

            // The store is opened read-only and closed even if the search throws.
            certStore.Open(OpenFlags.ReadOnly);
            try
            {
                certificate = FindCertificateInStore(certStore, thumbprint);
            }
            finally
            {
                certStore.Close();
            }

            return certificate;
        }

        /// <summary>
        /// Gets a certificate from the supplied store.
        /// </summary>
        /// <param name="name">
        /// The store name where the certificate resides.
        /// </param>
        /// <param name="location">
        /// The store location where the certificate resides.
        /// </param>
        /// <param name="thumbprint">The certificate thumbprint to look for in the specified store.</param>
        /// <returns>A X509Certificate2 object, otherwise null.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if "thumbprint" is null.
        /// </exception>
        public static X509Certificate2 GetCertificate(string name, StoreLocation location, string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }

            X509Certificate2 certificate;
            // This overload accepts a store name that may not be one of the StoreName values.
            var certStore = new X509Store(name, location);

            certStore.Open(OpenFlags.ReadOnly);
            try
            {
                certificate = FindCertificateInStore(certStore, thumbprint);
            }
            finally
            {
                certStore.Close();
            }

            return certificate;
        }

        /// <summary>
        /// Finds the certificate with the specified thumbprint in the supplied store.
        /// </summary>
        /// <param name="store">
        /// The X509 certificate store in which to search for the certificate.
        /// </param>
        /// <param name="thumbprint">
        /// The certificate thumbprint to look for in the supplied store.
        /// </param>
        /// <returns>A X509Certificate2 object, otherwise null.</returns>
        /// <exception cref="System.Exception">
        /// Thrown if more than one certificate is found with the specified thumbprint.
        /// </exception>
        private static X509Certificate2 FindCertificateInStore(X509Store store, string thumbprint)
        {
            var tracer = Diagnostics.Trace.Tracer;
            X509Certificate2Collection certificates = null;

            X509Certificate2 result = null;
            try
            {
                certificates = store.Certificates;
                // Thumbprints are compared ordinally and case-insensitively.
                foreach (var certificate in from X509Certificate2 cert in certificates where (String.Compare(thumbprint, cert.Thumbprint, StringComparison.OrdinalIgnoreCase) == 0) select cert)
                {
                    tracer.WriteVerbose(
                        "Certificate: {0}({1}) found for; Store: {2}, Location: {3}, Thumbprint: {4}",
                        certificate.FriendlyName,
                        certificate.SubjectName.Name,
                        store.Name,
                        store.Location,
                        thumbprint);
                    if (result != null)
                    {
                        tracer.WriteError(
                            "More than one certificate found for; Store: {0}, Location: {1}, Thumbprint: {2}",
                            store.Name,
                            store.Location,
                            thumbprint);

                        throw new Exception(string.Format(Resources.MoreThanOneCertificateWithThumbprintFormat, thumbprint));
                    }

                    // The match is copied so the result survives the Reset of every enumerated
                    // certificate below.
                    result = new X509Certificate2(certificate);
                }
            }
            finally
            {
                // Every certificate in the enumerated collection is reset, whether or not it
                // matched, including when an exception is thrown.
                if (certificates != null)
                {
                    foreach (X509Certificate2 certificate in certificates)
                    {
                        certificate.Reset();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a certificate hash into a thumbprint.
        /// </summary>
        /// <param name="hash">
        /// The array of bytes representing the certificate hash.
        /// </param>
        /// <returns>
        /// The hexadecimal string representing the certificate thumprint.
        /// </returns>
        [Localizable(false)]
        public static string HashToThumbprint(byte[] hash)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("hash");
            }

            // Each byte becomes two uppercase hex digits. For example, {0x0A, 0xFF} gives "0AFF".
            var sb = new StringBuilder();
            foreach (var b in hash)
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }

        [Localizable(false)]
        public static byte[] ThumbprintToHash(string toConvert)
        {
            if (string.IsNullOrEmpty(toConvert))
            {
                throw new ArgumentNullException("toConvert");
            }
            // Each pair of hex characters becomes one byte. For example, "0aff" gives {0x0A,
            // 0xFF}.
            var numberChars = toConvert.Length / 2;
            var bytes = new byte[numberChars];
            for (var i = 0; i < toConvert.Length; i += 2)
            {
                bytes[i / 2] = byte.Parse(new string(new[] { toConvert[i], toConvert[i + 1] }), System.Globalization.NumberStyles.HexNumber);
            }
            return bytes;
        }
    }
}
