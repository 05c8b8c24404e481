using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Trace = Obrotro.DeliveryServices.Security.Diagnostics.Trace;

namespace Obrotro.DeliveryServices.Security.Certificates.Abstractions
{
    public class CertificateStoreBase : ICertificateStore
    {
        /// <summary>
        /// The store location for delivery service configuration.
        /// </summary>
        public const StoreLocation DSStoreLocation = StoreLocation.LocalMachine;
        /// <summary>
        /// Gets the certificate store.
        /// </summary>
        /// <value>
        /// The store.
        /// </value>
        /// <remarks>
        /// The implementation sets the store location to local machine.
        /// </remarks>
        public virtual X509Store Store
        {
            get
            {
                // Only the store name is configurable; the location is fixed to the local machine.
                string name = CertificateStoreName.Name;
                Trace.Tracer.WriteInformation("Opening Delivery Service certificate store: {0} at {1}", name, DSStoreLocation);
                // Every read of this property creates a new, unopened store object, so each caller
                // has to open and close its own.
                return new X509Store(name, DSStoreLocation);
            }
        }

        /// <summary>
        /// Get all certificates from the certificate store
        /// </summary>
        public virtual ReadOnlyCollection<X509Certificate2> Certificates
        {
            get
            {
                Tracer tracer = Trace.Tracer;

                tracer.WriteInformation("Obtain certificates from Delivery Service certificate store");

                List<X509Certificate2> result = new List<X509Certificate2>();
                X509Store store = Store;

                X509Certificate2Collection certificates = null;

                // The store is opened before the try block, so if opening fails there is nothing
                // for the finally block to close.
                store.Open(OpenFlags.ReadOnly);

                try
                {
                    certificates = store.Certificates;
                    foreach (X509Certificate2 certificate in certificates)
                    {
                        tracer.WriteInformation("Certificate: {0} with thumbprint {1} ", 
                            certificate.SubjectName.Name, 
                            certificate.Thumbprint);

                        // make a new copy because we are going to close the store
                        result.Add(new X509Certificate2(certificate));
                    }
                }
                finally
                {
                    if (certificates != null)
                    {
                        // clean up collection of certificates
                        foreach (X509Certificate2 certificate in certificates)
                        {
                            // Reset releases the handles held by the store's own objects, which
                            // are no longer needed once they have been copied.
                            certificate.Reset();
                        }
                    }
                    store.Close();
                }

                // The result is a snapshot taken when the property is read; later changes to the
                // store do not show up in it.
                return new ReadOnlyCollection<X509Certificate2>(result);
            }
        }

        /// <summary>
        /// Add certificate to the store
        /// </summary>
        /// <param name="certificate"></param>
        /// <exception cref="System.ArgumentNullException">When the certificate is null</exception>
        public void AddCertificate(X509Certificate2 certificate)
        {
            if (certificate == null)
                throw new ArgumentNullException("certificate");

            X509Store store = Store;
            try
            {
                // The store needs write access both to add and to remove a certificate.
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Returns a certificate that has a matching thumbprint
        /// </summary>
        /// <param name="thumbprint">Thumbprint whose certificate is to be requested</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">When the thumbprint is null or empty</exception>
        public IList<X509Certificate2> GetCertificate(string thumbprint)
        {
            // A null or empty thumbprint is rejected with the same exception type, so the caller
            // cannot tell the two cases apart.
            if (string.IsNullOrEmpty(thumbprint))
                throw new ArgumentNullException("thumbprint");

            var certs = Certificates;

            if (certs == null)
                return null;

            // The comparison here is ordinal and case sensitive, unlike ThumbprintValidator, so
            // the thumbprint must match the store's own casing. An empty list means no certificate
            // matched.
            return (from c in certs
                    where string.Compare(c.Thumbprint, thumbprint, StringComparison.Ordinal) == 0
                    select c).ToList();
        }

        /// <summary>
        /// Returns a certificate that has a matching subject name
        /// </summary>
        /// <param name="subjectName">subjectName whose certificate is to be requested</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">When the subject name is null</exception>
        public IList<X509Certificate2> GetCertificateBySubjectName(string subjectName)
        {
            if (string.IsNullOrEmpty(subjectName))
                throw new ArgumentNullException("subjectName");

            var certs = Certificates;

            if (certs == null)
                return null;

            // The subject name must match the whole distinguished name exactly, including case and
            // spacing.
            return (from c in certs
                        where string.Compare(c.SubjectName.Name, subjectName, StringComparison.Ordinal) == 0
                        select c).ToList();
        }

        /// <summary>
        /// Remove the specified certificate from the store. 
        /// When the certificate is not found in the store it should not throw an exception.
        /// </summary>
        /// <param name="toBeRemoved">The certificate to be removed</param>
        /// <exception cref="System.ArgumentNullException">When the parameter is null</exception>
        public void RemoveCertificate(X509Certificate2 toBeRemoved)
        {
            if (toBeRemoved == null)
                throw new ArgumentNullException("toBeRemoved");

            X509Store store = Store;
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(toBeRemoved);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Removes all certificates from the configured certificate store.
        /// </summary>
        public void RemoveAllCertificates()
        {
            // The certificates are read first, through their own open and close of the store, and
            // then removed through a second, separate open.
            ReadOnlyCollection<X509Certificate2> certificatesToRemove = Certificates;

            X509Store store = Store;
            try
            {
                store.Open(OpenFlags.ReadWrite);

                foreach (X509Certificate2 certificate in certificatesToRemove)
                {
                    store.Remove(certificate);
                }

            }
            finally
            {
                store.Close();
            }
        }
    }
}
