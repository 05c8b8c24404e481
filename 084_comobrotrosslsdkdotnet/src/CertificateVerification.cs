using System;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Text;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// Class providing certificate verification as per the policy and other configuration.
    /// </summary>
    public class CertificateVerification
    {
        /// <summary>
        /// Length of the longest certificate chain we'll tolerate when verifying a server's certificates
        /// </summary>
        private const int MAX_LENGTH_CERTIFICATE_CHAIN = 10;
        /// <summary>
        /// Length of the longest certificate chain we'll tolerate when verifying an update certificate
        /// </summary>
        private const int MAX_LENGTH_UPDATE_CERTIFICATE_CHAIN = 100;
        /// <summary>
        /// Policy to follow when performing the verification
        /// </summary>
        private Obrotro.TrustFabric.ClientSDK.CertificateChainPolicy policy;
        /// <summary>
        /// Intermediate certificates available to attempt to make a chain to a root.  Can be supplemented.
        /// </summary>
        private X509Certificate2Collection intermediateCertificates;
        /// <summary>
        /// Roots we are prepared to trust, can be supplemented.
        /// </summary>
        private X509Certificate2Collection trustedRootCertificates;
        /// <summary>
        /// Store where CRLs get downloaded/cached
        /// </summary>
        private X509Store crlStore;
        /// <summary>
        /// Should we ignore the CRL cache
        /// </summary>
        private bool ForceCrlDownload;
        /// <summary>
        /// RootCertificatePinning where the self trusting policy when we're using the OS store.
        /// </summary>
        private RootCertificatePinning rootCertificatePinning;
        /// <summary>
        /// If a chain error occurs we return it as an exception number, this facilitates retrieving it
        /// </summary>
        private ObrotroCertificateException obrotroException;

        /// <summary>
        /// Error values returned by CertVerifyRevocation.
        /// </summary>
        private const uint CRYPT_E_REVOCATION_OFFLINE = 0x80092013;
        private const uint CRYPT_E_REVOKED = 0x80092010;
        private const uint CRYPT_E_NO_REVOCATION_CHECK = 0x80092012;

        // Values used for CertVerifyRevocation flags.
        private const uint CERT_VERIFY_CACHE_ONLY_BASED_REVOCATION = 0x00000002;
        private const uint CERT_VERIFY_REV_CHAIN_FLAG = 0x00000001;
        private const uint X509_ASN_ENCODING = 0x00000001;
        private const uint CERT_CONTEXT_REVOCATION_TYPE = 1;

        /// <summary>
        /// Check the revocation status of a set of certificates
        /// </summary>
        [DllImport("Crypt32.DLL", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern bool CertVerifyRevocation(
              uint dwEncodingType,             // not used
              uint dwRevType,                  // type of serialized element array (CONTEXT)
              uint cContext,                  // number of elements that are being verified (could be an array)
              IntPtr[] rgpvContext,            // an array of serialized elements
              uint flags,                      // flags that control what is verified and what verification is performed
              IntPtr pRevPara,                 // revocation parameter
              IntPtr pRevStatus);              // revocation status

        /// <summary>
        /// Struct containing the data we're passing to CertVerifyRevocation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CERT_REVOCATION_PARA
        {
            public uint cbSize;
            public IntPtr pIssuerCert;
            public uint cCertStore;
            public IntPtr rgCertStore;
            public IntPtr hCrlStore;
            public IntPtr pftTimeToUse;
            public uint dwUrlRetrievalTimeout;
            public uint fCheckFreshnessTime;
            public uint dwFreshnessTime;
            public IntPtr pftCurrentTime;
            public IntPtr pCrlInfo;
            public IntPtr pftCacheResync;
            public IntPtr pChainPara;
        };

        /// <summary>
        /// Struct that contains info about any revocation error.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CERT_REVOCATION_STATUS
        {
            public uint cbSize;
            public uint dwIndex;
            public uint dwError;
            public uint dwReason;
            public int fHasFreshnessTime;
            public uint dwFreshnessTime;
        };

        /// <summary>
        /// Internal constructor to assist with some legacy code
        /// </summary>
        /// <param name="connModel">the older connection policy</param>
        /// <param name="trustedCerts">The collection of certificates that should be considered trusted.</param>
        internal CertificateVerification(ConnectionModel connModel, X509Certificate2Collection trustedCerts)
        {
            Obrotro.TrustFabric.ClientSDK.CertificateChainPolicy p = new Obrotro.TrustFabric.ClientSDK.CertificateChainPolicy();
            p.RevocationCheckPolicy = connModel.RevocationPolicyTF;
            // This constructor is designed to be called in the Client which always uses lockbox
            p.CertificatePurpose.Add(Obrotro.TrustFabric.ClientSDK.CertificateRole.ServerAuthentication);
            policy = p;

            // LocalStoreOnly selects the machine stores; otherwise the current user's stores are
            // read.
            StoreLocation storeLocation = (StoreLocation)(connModel.LocalStoreOnly ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);

            /* Open CA Certificate Store */
            X509Store localCaStore = new X509Store(StoreName.CertificateAuthority, storeLocation);
            localCaStore.Open(OpenFlags.OpenExistingOnly);

            //List of intermediate certificates
            intermediateCertificates = localCaStore.Certificates;

            /* Open ROOT Certificate Store */
            X509Store localRootStore = new X509Store(StoreName.Root, storeLocation);
            localRootStore.Open(OpenFlags.OpenExistingOnly);

            //List of Root certificates
            trustedRootCertificates = localRootStore.Certificates;
            if (trustedCerts != null)
            {
                // The extra trusted certificates are added on top of the OS roots rather than
                // replacing them.
                trustedRootCertificates.AddRange(trustedCerts);
            }
            rootCertificatePinning = new RootCertificatePinning(); ;

            // A CRL store is opened only for full or must-check policies. Otherwise it stays null
            // and revocation checking passes no CRL store.
            if (
                (connModel.RevocationPolicy == ConnectionModel.RevocationPolicyTypes.REVOCATION_POLICY_FULL_CHECK) ||
                (connModel.RevocationPolicy == ConnectionModel.RevocationPolicyTypes.REVOCATION_POLICY_MUST_CHECK)
               )
            {
                // The parameterless X509Store is the current user's personal store, opened
                // read-write so downloaded CRLs can be written to it.
                crlStore = new X509Store();
                crlStore.Open(OpenFlags.ReadWrite);
            }
        }

        /// <summary>
        /// Constructor to establish a policy under which we'll validate certificate chains
        /// </summary>
        /// <param name="policy">Certificate chain verification policy</param>
        public CertificateVerification(Obrotro.TrustFabric.ClientSDK.CertificateChainPolicy policy)
        {
            this.policy = policy;

            // Both options would define the trusted roots, so giving both is rejected.
            if ((policy.ExpectedTrustArea != null) && (policy.ExpectedRootCertificates != null))
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("CertificateVerification contradicting trust areas specified");
                throw new Obrotro.TrustFabric.ClientSDK.TrustFabricException("Cannot specify both ExpectedTrustArea and ExpectedRootCertificates simultaneously");
            }

            if (policy.UseOperatingSystemCertificates)
            {
                // OS stores cannot be mixed with a trust area or an update store.
                if ((policy.ExpectedTrustArea != null) || (policy.UpdateCertificatesTrustedStore != null))
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("CertificateVerification Use OS certificates flag invalid with ExpectedTrustArea or UpdateCertifciatesTrustedStore");
                    throw new Obrotro.TrustFabric.ClientSDK.TrustFabricException("UseOperatingSystemCertificates cannot be used with ExpectedTrustArea or UpdateCertificatesTrustedStore");
                }
            }

            intermediateCertificates = new X509Certificate2Collection();
            trustedRootCertificates = new X509Certificate2Collection();
            if (policy.ExpectedTrustArea != null)
            {
                /* Initial trusted store is the trust area as specified in the policy */
                intermediateCertificates = policy.ExpectedTrustArea.GetCertStore().IntermediateCertificates;
                trustedRootCertificates = policy.ExpectedTrustArea.GetCertStore().TrustedRootCertificates;
                crlStore = policy.ExpectedTrustArea.GetCertStore().CrlStore;

                // This is intended for internal use defaulting to false at present
                ForceCrlDownload = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["Obrotro.TrustFabric.ClientSDK.ForceCrlDownload"] ?? "false");
            }
            else
            {
                /* No trust area in the policy, use HCL cache as store for downloading CRLs */
                crlStore = new X509Store();
                crlStore.Open(OpenFlags.ReadWrite);
            }

            // This can only append to empty collections, because the check above forbids a trust
            // area together with OS certificates.
            if (policy.UseOperatingSystemCertificates)
            {
                /* Add the OS Intermediates and Roots store */
                X509Store localCaStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
                localCaStore.Open(OpenFlags.OpenExistingOnly);
                intermediateCertificates.AddRange(localCaStore.Certificates);

                X509Store localRootStore = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                localRootStore.Open(OpenFlags.OpenExistingOnly);
                trustedRootCertificates.AddRange(localRootStore.Certificates);
                rootCertificatePinning = new RootCertificatePinning();
            }

            // Expected roots replace the whole root set, including OS roots added just above,
            // while OS intermediates are kept.
            if (policy.ExpectedRootCertificates != null)
            {
                trustedRootCertificates = policy.ExpectedRootCertificates;
            }
        }

        /// <summary>
        /// This is the method called by the framework to perform all the configured checks on the initial
        /// certificate presented by the server.
        /// </summary>
        /// <param name="receivedCertificate">Certificate presented by the server in the form of an X509Certificate2</param>
        /// <param name="untrustedCertificates">Untrusted certifcates already seen in the process of validating the server cert that could form part of the chain</param>
        /// <param name="ExpectedCommonname">CN to be validated as part of certificate verification</param>
        public X509Certificate2[] VerifyReceivedCertificate(X509Certificate2 receivedCertificate, X509Certificate2Collection untrustedCertificates, string ExpectedCommonname = null)
        {
            Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("VerifyReceivedCertificate with {0}", receivedCertificate.GetNameInfo(X509NameType.DnsName, false));

            ObrotroException.ErrorCode error;

            /* Check the received certificate is the Expected certificate - for legacy mode only */
            Certificate[] chain = new Certificate[MAX_LENGTH_CERTIFICATE_CHAIN + 1]; // allow an extra slot for self-signed
            if (ExpectedCommonname == null)
            {
                ExpectedCommonname = this.policy.ExpectedCommonname;
            }
            int chainLength = 1;  // We will only handle having one server cert for now

            chain[0] = new Certificate(receivedCertificate);
            // When an identity certificate is configured, the leaf must equal it before any chain
            // building.
            if (policy.ExpectedIdentityCertificate != null)
            {
                if (!chain[0].Equals(policy.ExpectedIdentityCertificate))
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("VerifyReceivedCertificate certificate doesn't match expected identity cert");
                    throw new ObrotroCertificateException(ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_WRONG_CERTIFICATE);
                }
            }

            X509Certificate2Collection store = new X509Certificate2Collection();

            /* POssible arguments to give the chain builder
             * 1. Tell it to trust the signer - don't try building bottom up
             * 2. Give it its own preconfigured store of intermediate certificates
             * 3. Have it avoid going out and downloading the intermediates
             * 
             * Look at 5 steps to build and verify the chain in http://msdn.microsoft.com/en-us/library/ms229717.aspx
             */
            store.AddRange(untrustedCertificates);
            store.AddRange(this.intermediateCertificates);
            store.AddRange(this.trustedRootCertificates);

            error = buildChain(chain, chainLength, store, ExpectedCommonname);
            // Download and rebuild is tried at most twice. Each pass runs only while the error is
            // still "unable to get issuer". The second pass calls RetrieveUrls with true instead
            // of false.
            for (int i = 0; i < 2; i++)
            {
                if (this.policy.AllowCertificateDownload && error == ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY)
                {
                    // Issuer URLs are always taken from the received leaf certificate, not from
                    // whichever chain entry lacked an issuer.
                    foreach (byte[] downloadedPkcs7 in Obrotro.TrustFabric.ClientSDK.HttpGetUriReflection.RetrieveUrls(Obrotro.TrustFabric.ClientSDK.CertificateExtensions.GetCAIssuers(receivedCertificate), (i > 0) ))
                    {
                        try
                        {
                            SignedCms signedCms = new SignedCms();
                            // The downloaded bytes are read as ASCII PEM text, decoded, and then
                            // parsed as a PKCS#7 bundle. A bundle that fails any of these steps is
                            // logged and skipped, so one bad URL does not stop the others.
                            signedCms.Decode(Obrotro.TrustFabric.ClientSDK.PemEncoding.Decode(Encoding.ASCII.GetString(downloadedPkcs7)));
                            foreach (var downloadedCard in signedCms.Certificates)
                            {
                                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("Downloaded " + downloadedCard?.ToString() + " [Now have: " + store.Count.ToString() + "]");
                                store.Add(downloadedCard);
                            }
                        }
                        catch (Exception e)
                        {
                            Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("PKCS7 file is corrupt:\n\n{0}", e.ToString());
                        }
                    }
                    // This second build chain will use the newly downloaded certificates to extend the chain
                    chainLength = 1;
                    error = buildChain(chain, chainLength, store, ExpectedCommonname);
                }
            }

            if (error != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("VerifyReceivedCertificate cert validation failed with {0}", error);
                // A stashed exception from the deepest failing check carries more detail (names,
                // dates, limits) than the bare error code, so it is thrown in preference.
                if (obrotroException != null)
                {
                    throw obrotroException;
                }

                /* Throw an exception that Server will probably ignore */
                throw new ObrotroCertificateException(error);
            }

            // The hostname is checked only after the whole chain has validated, and only against
            // chain[0].
            if (ExpectedCommonname != null)
            {
                // chain[0] is the server's cert for which the commonName(hostname) is verified.
                // if there are more certificates chain[1], chain[2].. they are for updates and wont have the hostname.
                chain[0].CheckCommonName(ExpectedCommonname);
            }

            List<X509Certificate2> resultList = new List<X509Certificate2>();

            // Copying stops at the first null or after 10 entries. The terminator written by
            // buildChain guarantees a null follows the last valid entry.
            for (int i = 0; i < MAX_LENGTH_CERTIFICATE_CHAIN; i++)
            {
                if (chain[i] == null)
                {
                    break;
                }
                resultList.Add(chain[i].X509Certificate2);
            }

            return resultList.ToArray();
        }

        /// <summary>
        /// Build each possible chain from the certificate till we get one that includes a trusted (root/intermediate)
        /// certificate; or a chain of size 10. Check each chain thru.
        /// 
        /// The chain building is very similar to the known X.509 algorith that every library has
        /// but we do separate it here for ease
        /// </summary>
        /// <param name="chain">Chain we're building</param>
        /// <param name="chainLength">number of entries in the chain</param>
        /// <param name="store">the untrused and/or trusted certificates that can potentially be in a chain</param>
        /// <param name="expectedCommonName">expected hostname</param>
        /// <returns>0 for success or an error code otherwise</returns>
        private ObrotroException.ErrorCode buildChain(Certificate[] chain, int chainLength, X509Certificate2Collection store, string expectedCommonName)
        {
            ObrotroException.ErrorCode validationStatus = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY;
            bool needMoreChain = false;

            // A self-signed entry ends extension. The chain then goes straight to validation,
            // whether or not that certificate is a trusted root.
            if (!chain[chainLength - 1].CertificateSelfSigned)
            {
                // Don't make chains forever
                if (chainLength >= MAX_LENGTH_CERTIFICATE_CHAIN)
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("buildChain chain length exceeded");
                    validationStatus = ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_CHAIN_LENGTH;
                    obrotroException = new ObrotroCertificateException(validationStatus, new Certificate(chain[0].X509Certificate2).AllNames, MAX_LENGTH_CERTIFICATE_CHAIN);
                    return validationStatus;
                }
                IList<Certificate> issuerCertificates = findIssuerCertificate(chain[chainLength - 1], store);
                /* Check each possible chain */
                foreach (var issuerCertificate in issuerCertificates)
                {
                    // Candidates already in the chain are skipped so cross-signed loops cannot
                    // recurse forever. Update certificates are never used as links in a server
                    // chain.
                    if (!ChainContains(chain, chainLength, issuerCertificate) && !issuerCertificate.IsUpdateCertificate)
                    {
                        needMoreChain = true;
                        chain[chainLength] = issuerCertificate;
                        chain[chainLength + 1] = null;
                        validationStatus = buildChain(chain, chainLength + 1, store, expectedCommonName);
                        if (validationStatus == ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
                        {
                            // found a complete chain so return with success
                            Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("buildChain chain complete: {0}", validationStatus);
                            return validationStatus;
                        }
                        // if we got a local error the first time through, that's not worth retaining
                        // so we don't return errors or stash exceptions from sub-paths.
                    }
                }
            }

            // Validation runs only when no candidate extended the chain. If candidates were tried
            // and all failed, the last sub-path's error is returned without validating the shorter
            // chain.
            if (!needMoreChain)
            {
                // couldn't extend the chain further, either because the chain is complete or the
                // chain's last entry is the end of the line, so validate what we have
                validationStatus = validateChain(chain, chainLength, store, expectedCommonName);
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("buildChain validation result {0}", validationStatus);
            }

            return validationStatus;
        }

        /// <summary>
        /// Find all issuers of this certificate. Sort them in a way we'd prefer to be using them
        /// e.g. by NotBefore date.
        /// </summary>
        /// <param name="certificate">Certificate to find the CA of</param>
        /// <param name="store">Collection of certificates to search</param>
        /// <returns>List of certificates that could have been the issuer</returns>
        private IList<Certificate> findIssuerCertificate(Certificate certificate, X509Certificate2Collection store)
        {
            List<Certificate> issuerCandidates = new List<Certificate>();

            /* Find all the certificates with a DN equal to one of the required */
            foreach (X509Certificate2 candidate in store.Find(X509FindType.FindBySubjectDistinguishedName,
                                                              certificate.X509Certificate2.IssuerName.Name,
                                                              false))
            {
                Certificate certificateCandidate = new Certificate(candidate);
                if (certificate.TrustedBy(certificateCandidate))
                {
                    issuerCandidates.Add(certificateCandidate);
                }
            }

            //  Sort by NotBefore date
            issuerCandidates.Sort(new NewestCertificateComparer());

            return issuerCandidates;
        }

        /// <summary>
        /// Given a certificate chain in this array, validate it according to the policy in effect.  To
        /// make this easy, at each level of validation, validate the chain from the the bottom most certificate
        /// so we don't have to keep flipping things.  The chain returns the certificates in the order they were found, which
        /// should be bottom to top (shouldn't be assuming this but we don't have anywhere else to start from).  So 
        /// the rest of this is validated backwards from the top.
        /// </summary>
        /// <param name="chain">Chain we're building</param>
        /// <param name="chainLength">number of entries in the chain</param>
        /// <param name="store">certificates to look in for intermediates</param>
        /// <param name="expectedCommonName">expected hostname</param>
        /// <returns>0 for success or an error code otherwise</returns>
        private ObrotroException.ErrorCode validateChain(Certificate[] chain, int chainLength, X509Certificate2Collection store, string expectedCommonName)
        {
            ObrotroException.ErrorCode error = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY;
            // The up-front root check is skipped when untrusted chains are allowed, and also when
            // update certificates are allowed. In the latter case root trust is checked after
            // update processing instead.
            if (!policy.CanBeUntrusted && !policy.AllowUpdateCertificates)
            {
                for (int i = 0; i < chainLength; i++)
                {
                    // Any position in the chain can satisfy trust, so a chain ending at a trusted
                    // intermediate is accepted without reaching a self-signed root.
                    if (checkCertificateRootTrust(chain[i], expectedCommonName))
                    {
                        error = ObrotroException.ErrorCode.SSL_STATUS_SUCCESS;
                        break;
                    }
                }

                if (error != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("validateChain can't find trusted CA for {0}", chain[chainLength - 1].X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                    obrotroException = new ObrotroCertificateException(error, new DistinguishedName(chain[chainLength - 1].X509Certificate2.IssuerName).PrintableName);
                    return error;
                }
            }

            /* Check verification dates */
            for (int i = 0; i < chainLength; i++)
            {
                error = checkCertificateDates(chain[i]);
                if (error != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("validateChain date check failed for {0}", chain[i].X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                    return error;
                }
            }

            for (int i = 0; i < chainLength - 1; i++)
            {
                // A link's issuer is typed as a root only when it is self-signed. The position
                // index lets usage checks apply path-length rules counted from the leaf.
                error = checkCertificateTrustByLink(chain[i], chain[i + 1], i, chain[i + 1].CertificateSelfSigned);
                if (error != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("validateChain trustByLink fails for {0} and {1}", chain[i].X509Certificate2.GetNameInfo(X509NameType.DnsName, false), chain[i + 1].X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                    return error;
                }
            }

            // revocation checking is an overall chain function rather than per link
            CheckRevocation(chain, chainLength, policy.RevocationCheckPolicy);

            if (policy.AllowUpdateCertificates)
            {
                /* also process update packages */
                error = this.VerifyReceivedUpdateCertificate(chain[chainLength - 1].X509Certificate2, store, trustedRootCertificates);

                /* check a second time if some certificate was updated */
                for (int i = 0; i < chainLength; i++)
                {
                    if (checkCertificateRootTrust(chain[i], expectedCommonName))
                    {
                        error = ObrotroException.ErrorCode.SSL_STATUS_SUCCESS;
                        break;
                    }
                }

                if (error != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("validateChain update certificate check fails");
                    obrotroException = new ObrotroCertificateException(error, new DistinguishedName(chain[chainLength - 1].X509Certificate2.IssuerName).PrintableName);
                    return error;
                }
            }

            return error; 
        }

        /// <summary>
        /// check return if the successfully parsed certificate's CA is in the Roots.
        /// 
        /// The bulk of the work is done by the established checkCertificateUsage method, this function
        /// just assigns the right certificate type parameters.
        /// </summary>
        /// <param name="certificate">at the current level</param>
        /// <param name="issuer">and the certificate that issued it</param>
        /// <param name="positionInChain">counts from leaf</param>
        /// <param name="issuerIsRoot">Whether the issuer has no CA (which implies it's supposed to be a root)</param>
        /// <returns>0 for success or an error code otherwise</returns>
        private ObrotroException.ErrorCode checkCertificateTrustByLink(Certificate certificate, Certificate issuer, int positionInChain, bool issuerIsRoot)
        {
            try
            {
                // assume it's an intermediate
                Certificate.SSLcerttype certType = (positionInChain == 0) ? Certificate.SSLcerttype.SSLcerttype_ident : Certificate.SSLcerttype.SSLcerttype_intermediate;
                certificate.CheckCertificateUsage(policy, certType, positionInChain);

                Certificate.SSLcerttype issuerType = issuerIsRoot ? Certificate.SSLcerttype.SSLcerttype_ca : Certificate.SSLcerttype.SSLcerttype_intermediate;
                issuer.CheckCertificateUsage(policy, issuerType, positionInChain + 1);
            }
            catch (ObrotroCertificateException ce)
            {
                // store the error details in case it's the last sub-path's error that matters
                obrotroException = ce;
                return ce.ExceptionNumber;
            }

            return ObrotroException.ErrorCode.SSL_STATUS_SUCCESS;
        }

        /// <summary>
        /// check is the certificate is in the Root certifciate collection
        /// </summary>
        /// <param name="certificate">Certificate in question</param>
        /// <param name="serverName">the name of the service the user expects to hit</param>
        /// <returns>true the given certificate is in our trusted set</returns>
        private bool checkCertificateRootTrust(Certificate certificate, String serverName)    
        {
            if (!X509CollectionContains(trustedRootCertificates, certificate.X509Certificate2))
            {
                return false;
            }

            // Pinning applies only when both a server name is known and pinning is configured.
            // That happens in the internal constructor and in OS-certificate mode; otherwise store
            // membership alone decides trust.
            if (serverName == null || rootCertificatePinning == null)
            {
                return true;
            }

            return X509CollectionContains(rootCertificatePinning.FilterTrustedCertificates(trustedRootCertificates, serverName), certificate.X509Certificate2);
        }

        /// <summary>
        /// Search the given collection for the specified element
        /// </summary>
        /// <param name="collection">Collection to search</param>
        /// <param name="certificate">Specific element to find</param>
        /// <returns>true when found</returns>
        public static bool X509CollectionContains(X509Certificate2Collection collection, X509Certificate2 certificate)
        {
            foreach (var item in collection)
            {
                // Certificates are compared by their raw DER bytes, so two objects for the same
                // certificate match even if their store contexts differ.
                if (certificate.GetRawCertData().SequenceEqual(item.GetRawCertData()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the current time falls within the given certificates bounds for date validity
        /// </summary>
        /// <param name="cert">Certificate in question</param>
        /// <returns>0 for success or an error code otherwise</returns>
        private ObrotroException.ErrorCode checkCertificateDates(Certificate cert)
        {
            ObrotroException.ErrorCode error;
            X509Certificate2 x509cert = cert.X509Certificate2;
            DateTime now = DateTime.UtcNow;

            if (policy.AllowExpiredCertificates == false)
            {
                // NotAfter is converted to UTC before comparing with UtcNow, because
                // X509Certificate2 reports the date in local time.
                if (now > x509cert.NotAfter.ToUniversalTime())
                {
                    error = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_CERT_HAS_EXPIRED;
                    obrotroException = new ObrotroCertificateException(error, new Certificate(x509cert).AllNames, x509cert.NotBefore, x509cert.NotAfter);
                    return error;
                }
            }

            // Clock skew is in seconds and only widens the start of validity. For example, with a
            // skew of 300 a certificate whose NotBefore is 120 seconds ahead is accepted. Expiry
            // gets no such allowance here.
            if (now.AddSeconds(policy.AllowedClockSkew) < x509cert.NotBefore.ToUniversalTime())
            {
                error = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_CERT_NOT_YET_VALID;
                obrotroException = new ObrotroCertificateException(error, new Certificate(x509cert).AllNames, x509cert.NotBefore, x509cert.NotAfter);
                return error;
            }

            return ObrotroException.ErrorCode.SSL_STATUS_SUCCESS;
        }

        /// <summary>
        /// process received update certificates
        /// This function always returns ok if the received certificate is valid since there are cases 
        /// where we may be technically correct, but the policy is to always trust it
        /// </summary>
        /// <param name="receivedCertificate">Certificate received as a possible update</param>
        /// <param name="untrustedCertificates">Certificates to search when trying to build a chain</param>
        /// <param name="trustedStore">The certificates we consider trusted with which to extend the chain to</param>
        /// <returns>0 for success or an error code otherwise</returns>
        internal ObrotroException.ErrorCode VerifyReceivedUpdateCertificate(X509Certificate2 receivedCertificate, X509Certificate2Collection untrustedCertificates, X509Certificate2Collection trustedStore)
        {
            ObrotroException.ErrorCode error = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY;

            bool alreadyTrusted = false;
            // Only trusted certificates whose subject DN equals the received one are considered.
            // If none match, the initial "unable to get issuer" error is returned and nothing is
            // stored.
            foreach (X509Certificate2 trustedCertificate in trustedStore)
            {
                Certificate trusted = new Certificate(trustedCertificate);
                if (trusted.X509Certificate2.SubjectName.Name == receivedCertificate.SubjectName.Name)
                {
                    // The update chain array is sized one past its limit for the same reason as
                    // the server chain. buildUpdateChain writes a null at chain[chainLength + 1]
                    // after each append, and with a limit of 100 the highest terminator index is
                    // 100, which needs 101 slots.
                    Certificate[] chain = new Certificate[MAX_LENGTH_UPDATE_CERTIFICATE_CHAIN + 1];
                    int chainLength = 1;

                    chain[0] = new Certificate(receivedCertificate);
                    // An exact match marks the update as already present. The loop still continues
                    // so other same-subject roots get their chains checked.
                    if (trusted.Equals(chain[0]))
                    {
                        alreadyTrusted = true;
                        error = ObrotroException.ErrorCode.SSL_STATUS_SUCCESS;
                        continue;
                    }

                    // Only self-signed trusted certificates can anchor an update chain;
                    // same-subject intermediates are ignored.
                    if (!trusted.CertificateSelfSigned)
                    {
                        continue;
                    }

                    error = this.buildUpdateChain(chain, chainLength, untrustedCertificates, trusted);

                    // The first anchor that cannot be linked ends the search, and that failure is
                    // returned even if an earlier anchor succeeded.
                    if (error != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
                    {
                        break;
                    }
                }
            }

            if (error != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
            {
                return error;
            }

            if (policy.UpdateCertificatesTrustedStore != null)
            {
                if (!alreadyTrusted)
                {
                    // save a copy of the update (if we don't already have it) so
                    // that we can revert if we come across an untrusted certificate
                    policy.UpdateCertificatesTrustedStore.Add(receivedCertificate);

                    Obrotro.TrustFabric.ClientSDK.TraceModules.TraceSecurity(Obrotro.TrustFabric.ClientSDK.TraceModules.Core, 10, "CertificateVerification: Installing new trusted certificate [X509Certificate2: {0}]", receivedCertificate);
                }

                // one way or another, when policy.UpdateCertificatesTrustedStore != null we
                // are trusting any new certificates for next time;
                // either we have just installed one, or we've discovered it's already present
                this.RemoveOldRootCertificates(receivedCertificate.SubjectName,
                    policy.UpdateCertificatesTrustedStore,
                    untrustedCertificates);
            }

            return error;
        }

        /// <summary>
        /// If the update involves building a new certificate chain, do it
        /// </summary>
        /// <param name="chain">to follow</param>
        /// <param name="chainLength">Set number of chains rather than dynamically increasing</param>
        /// <param name="updateCertificates">Possible updated certificates</param>
        /// <param name="trustAnchor">bit of trust to rely on</param>
        /// <returns>0 for success or an error code otherwise</returns>
        private ObrotroException.ErrorCode buildUpdateChain(Certificate[] chain, int chainLength, X509Certificate2Collection updateCertificates, Certificate trustAnchor)
        {
            ObrotroException.ErrorCode error = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY;
            if (chainLength >= MAX_LENGTH_UPDATE_CERTIFICATE_CHAIN)
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("buildUpdateChain chain length exceeded");
                error = ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_CHAIN_LENGTH;
                obrotroException = new ObrotroCertificateException(error, new Certificate(chain[0].X509Certificate2).AllNames, MAX_LENGTH_UPDATE_CERTIFICATE_CHAIN);
                return error;
            }

            // Reaching the anchor ends recursion and the whole path is validated. Otherwise the
            // path keeps growing until it reaches 100 entries.
            if (chain[chainLength - 1].Equals(trustAnchor))
            {
                return this.validateUpdateChain(chain, chainLength, updateCertificates, trustAnchor);
            }

            foreach (X509Certificate2 updateCertCard in updateCertificates)
            {
                Certificate updateCert = new Certificate(updateCertCard);
                /* Avoid infinite recursion if we have the same cert in the store twice */
                if (updateCert.Equals(trustAnchor) || updateCert.IsUpdateCertificate)
                {
                    // The membership test stops a certificate that appears twice in the collection
                    // from being appended repeatedly.
                    if (chain[chainLength - 1].TrustedBy(updateCert) && !ChainContains(chain, chainLength, updateCert))
                    {
                        chain[chainLength] = updateCert;
                        chain[chainLength + 1] = null;
                        error = this.buildUpdateChain(chain, chainLength + 1, updateCertificates, trustAnchor);
                        if (error == ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
                        {
                            return error;
                        }
                    }
                }
            }

            return error;
        }

        /// <summary>
        /// See if the given element is already contained in the chain
        /// </summary>
        /// <param name="chain">chain to be checked</param>
        /// <param name="chainLength">Number of valid entries in the chain</param>
        /// <param name="certificate">candidate certificate</param>
        /// <returns>true if it is</returns>
        private static bool ChainContains(Certificate[] chain, int chainLength, Certificate certificate)
        {
            for (int i = 0; i < chainLength; i++)
            {
                if (chain[i].Equals(certificate))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For update certificates look at the last validated as well as valid for update tests
        /// </summary>
        /// <param name="chain">chain to be verified</param>
        /// <param name="chainLength">Number of valid entries in the chain</param>
        /// <param name="updateCertificates">preset store of certificates used in the second-stage update chain building</param>
        /// <param name="trustAnchor">Potentially used in a store update</param>
        /// <returns>0 for success or an error code otherwise</returns>
        private ObrotroException.ErrorCode validateUpdateChain(Certificate[] chain, int chainLength, X509Certificate2Collection updateCertificates, Certificate trustAnchor)
        {
            /* Check that the last is self signed, the old one */
            if (!chain[0].CertificateSelfSigned || !chain[chainLength - 1].CertificateSelfSigned)
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("validateUpdateChain can't find self-signed cert");
                return ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY;
            }

            // Every intermediate between the two roots must match an update certificate pair. With
            // only two entries the loop does not run.
            for (int i = 1; i < chainLength - 1; i++)
            {
                bool updatePair = false;
                foreach (X509Certificate2 updateCertCard in updateCertificates)
                {
                    Certificate updateCert = new Certificate(updateCertCard);
                    if (updateCert.IsUpdateCertificatePair(chain[i]))
                    {
                        updatePair = true;
                        break;
                    }
                }

                if (!updatePair)
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("validateUpdateChain unable to find update certificate pair for {0}", chain[i].X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                    return ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY;
                }
            }

            for (int i = 0; i < chainLength - 1; i++)
            {
                /* Trust by link is used for additional checks */
                /* Perform additional checks for update certificates */
                ObrotroException.ErrorCode error = this.checkUpdateCertificateTrustByLink(chain[i], chain[i + 1]);
                if (error != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS)
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("validateUpdateChain trust by link fails for {0} and {1}", chain[i].X509Certificate2.GetNameInfo(X509NameType.DnsName, false), chain[i + 1].X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                    return error;
                }
            }

            return ObrotroException.ErrorCode.SSL_STATUS_SUCCESS; 
        }

        /// <summary>
        /// Push some cretificate tests further
        /// </summary>
        /// <param name="newCertificate">Certificate to be tested against</param>
        /// <param name="oldCertificate">Certificate to test</param>
        /// <returns>0 for success or an error code otherwise</returns>
        private ObrotroException.ErrorCode checkUpdateCertificateTrustByLink(Certificate newCertificate, Certificate oldCertificate)
        {
            ObrotroException.ErrorCode error;

            if (!newCertificate.TrustedBy(oldCertificate))
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("checkUpdateCertificateTrustByLink {0} not trusted by {1}", newCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false), oldCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                error = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY;
                return error;
            }

            // Each link must keep the same subject, so an update can replace a root only with one
            // of identical name.
            if (!newCertificate.X509Certificate2.SubjectName.Name.Equals(oldCertificate.X509Certificate2.SubjectName.Name))
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("checkUpdateCertificateTrustByLink {0} and {1} subject mismatch", newCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false), oldCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                error = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY;
                return error;
            }

            /* Check Certificate Extensions unmodified */
            X509Extension oX509Extension_old = oldCertificate.X509Certificate2.Extensions[new X509BasicConstraintsExtension().Oid.Value];
            X509Extension oX509Extension_new = newCertificate.X509Certificate2.Extensions[new X509BasicConstraintsExtension().Oid.Value];
            if (oX509Extension_old == null || oX509Extension_new == null || !oX509Extension_old.RawData.SequenceEqual(oX509Extension_new.RawData))
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("checkUpdateCertificateTrustByLink {0} and {1} basicConstraints mismatch", newCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false), oldCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                error = ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_BASIC_CONSTRAINTS;
                return error;
            }

            oX509Extension_old = oldCertificate.X509Certificate2.Extensions[new X509KeyUsageExtension().Oid.Value];
            oX509Extension_new = newCertificate.X509Certificate2.Extensions[new X509KeyUsageExtension().Oid.Value];

            // Key usage may be absent from both, but if either has it, both must carry identical
            // bytes. EKU below follows the same rule.
            if (oX509Extension_old != null || oX509Extension_new != null)
            {
                if (oX509Extension_old == null || oX509Extension_new == null || !oX509Extension_old.RawData.SequenceEqual(oX509Extension_new.RawData))
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("checkUpdateCertificateTrustByLink {0} and {1} keyUsage mismatch", newCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false), oldCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                    error = ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_KEY_USAGE;
                    return error;
                }
            }

            oX509Extension_old = oldCertificate.X509Certificate2.Extensions[new X509EnhancedKeyUsageExtension().Oid.Value];
            oX509Extension_new = newCertificate.X509Certificate2.Extensions[new X509EnhancedKeyUsageExtension().Oid.Value];

            if (oX509Extension_old != null || oX509Extension_new != null)
            {
                if (oX509Extension_old == null || oX509Extension_new == null || !oX509Extension_old.RawData.SequenceEqual(oX509Extension_new.RawData))
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("checkUpdateCertificateTrustByLink {0} and {1} EKU mismatch", newCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false), oldCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                    error = ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_ENHANCED_KEY_USAGE;
                    return error;
                }
            }

            /* Check certificate verification dates */
            if ((checkCertificateDates(newCertificate) != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS) || (checkCertificateDates(oldCertificate) != ObrotroException.ErrorCode.SSL_STATUS_SUCCESS))
            {
                if (newCertificate.X509Certificate2.NotBefore < oldCertificate.X509Certificate2.NotBefore)
                {
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("checkUpdateCertificateTrustByLink {0} and {1} date mismatch", newCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false), oldCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                    error = ObrotroException.ErrorCode.SSL_STATUS_X509ERR_CERT_NOT_YET_VALID;
                    return error;
                }
            }

            // minimum key length
            if (newCertificate.CertificateKeyLength < 2048 || oldCertificate.CertificateKeyLength < 2048)
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("checkUpdateCertificateTrustByLink {0} or {1} key length invalid", newCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false), oldCertificate.X509Certificate2.GetNameInfo(X509NameType.DnsName, false));
                ObrotroException.ErrorCode createNew = ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_KEY_LENGTH;
                return createNew;
            }

            return ObrotroException.ErrorCode.SSL_STATUS_SUCCESS;
        }

        /// <summary>
        /// Clean out old root certificates according to our policy
        /// </summary>
        /// <param name="name">Distinguished name of the certificate to possibly remove</param>
        /// <param name="trustedStore">what do we trust from the initial configuration</param>
        /// <param name="untrustedCertificates">Certificates not yet trusted</param>
        public void RemoveOldRootCertificates(X500DistinguishedName name, X509Store trustedStore, X509Certificate2Collection untrustedCertificates)
        {
            Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("RemoveOldRootCertifciates");
            Certificate latest = null;

            // The newest certificate by NotBefore among same-subject entries is kept. It is never
            // removed even if expired, so at least one root for the name always remains.
            foreach (X509Certificate2 untrustedCertificate in trustedStore.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, name.Name, false))
            {
                if ((latest == null) || (latest.X509Certificate2.NotBefore < untrustedCertificate.NotBefore))
                {
                    latest = new Certificate(untrustedCertificate);
                }
            }

            if (latest == null)
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("RemoveOldRootCertifciates - no certifciates");
                return;
            }

            foreach (X509Certificate2 untrustedCertificate in trustedStore.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, name.Name, false))
            {
                Certificate certificate = new Certificate(untrustedCertificate);
                if (!latest.Equals(certificate))
                {
                    DateTime notAfter = certificate.X509Certificate2.NotAfter;
                    notAfter = notAfter.ToUniversalTime();
                    // Others are removed only once NotAfter plus the clock skew has passed. For
                    // example, with a skew of 300, a root that expired 200 seconds ago stays.
                    if (notAfter.AddSeconds(policy.AllowedClockSkew) < DateTime.UtcNow)
                    {
                        this.RemoveCertificateFromTrustedStore(certificate, trustedStore);
                    }
                }
            }
        }

        /// <summary>
        /// Remove one given certificate from the Trusted store
        /// </summary>
        /// <param name="certificate">Certificate to check and possibly remove</param>
        /// <param name="trustedStore">Store to remove it from</param>
        private void RemoveCertificateFromTrustedStore(Certificate certificate, X509Store trustedStore)
        {
            // Only the first matching entry is removed, then the method returns.
            for (int i = trustedStore.Certificates.Count - 1; i >= 0; --i)  // loop backwards to not invalidate the index
            {
                if (certificate.Equals(trustedStore.Certificates[i]))
                {
                    trustedStore.Remove(trustedStore.Certificates[i]);

                    Obrotro.TrustFabric.ClientSDK.TraceModules.TraceSecurity(Obrotro.TrustFabric.ClientSDK.TraceModules.Core, 11, "CertificateVerification: Uninstalling expired trusted certificate [X509Certificate2: {0}]", certificate.X509Certificate2);

                    return;
                }
            }
        }

        /// <summary>
        /// Check revocation of the chain, downloading CRLs into the CRL store when allowed
        /// </summary>
        /// <param name="chain">containing at least a certificate and its issuer</param>
        /// <param name="chainLength">Number of valid items in the chain - last is trusted</param>
        /// <param name="revocationPolicy">Actual policy configured</param>
        private void CheckRevocation(Certificate[] chain, int chainLength, Obrotro.TrustFabric.ClientSDK.RevocationPolicy revocationPolicy)
        {
            Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("CheckRevocation");

            if (revocationPolicy == Obrotro.TrustFabric.ClientSDK.RevocationPolicy.None)
            {
                return;
            }

            // The check runs once against cached and store CRLs first. A pass ends here unless
            // ForceCrlDownload is set, in which case the download still happens even though
            // revocation already succeeded.
            if (this.RunRevocationCheck(chain, chainLength, revocationPolicy) && ForceCrlDownload == false)
            {
                // found all CRLs offline or we're not allowed to do the download
                return;
            }

            /* Revocation Check */
            if (revocationPolicy == Obrotro.TrustFabric.ClientSDK.RevocationPolicy.NoNetworkAccess)
            {
                return;
            }

            if (crlStore != null)
            {
                Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("Downloading CRLs");

                List<Uri> crlUris = new List<Uri>();

                /* Check CRL for up to trusted issuer of cert*/
                for (int i = 0; i < chainLength - 1; i++)
                {
                    // Only URIs whose scheme begins with "http" are kept, so both http and https
                    // points pass and LDAP or file points are ignored.
                    crlUris.AddRange(Crl.GetCrlDistributionPoints(chain[i].X509Certificate2).Where(uri => uri.Scheme.StartsWith("http")));
                }

                // Duplicates are removed so a CRL shared by several certificates is fetched once.
                // A CRL that fails to parse or store is logged and skipped, and the remaining ones
                // are still processed.
                foreach (byte[] downloadedCRL in Obrotro.TrustFabric.ClientSDK.HttpGetUriReflection.RetrieveUrls(crlUris.Distinct().ToList(), false))
                {
                    try
                    {
                        using (Crl downloadedCard = new Crl(downloadedCRL))
                        {
                            downloadedCard.AddToStore(crlStore);
                        }
                    }
                    catch (Exception e)
                    {
                        Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("Download CRL FAILED:\n\n{0}", e.ToString());
                    }
                }

                if (this.RunRevocationCheck(chain, chainLength, revocationPolicy))
                {
                    // finished using cached CRLs
                    return;
                }
            }

            /*
                * At this point we either don't have an HCL Cache to store to and/or CRL downloads
                * simply failed. 
                */
            if (revocationPolicy == Obrotro.TrustFabric.ClientSDK.RevocationPolicy.MustCheck)
            {
                throw new Exception("Revocation check failed.  Could not download CRLs ");
            }

            return;
        }

        /// <summary>
        /// Perform Windows certificate chain verification with revocation checking.
        /// CertVerifyRevocation does *not* do any informational comparisons between certificates so
        /// we're doing that manually elsewhere, this just checks revocation (and maybe downloads CRLS).
        /// 
        /// We're relying on the CRL store we initialised our instance with to either cache downloads
        /// or preseed with specific CRLs.
        /// </summary>
        /// <param name="chain">containing at least a certificate and its issuer</param>
        /// <param name="chainLength">Number of valid items in the chain - last is trusted</param>
        /// <param name="revocationPolicy">Actual policy configured</param>
        /// <returns>true on success (not revoked and found), false otherwise</returns>
        private bool RunRevocationCheck(Certificate[] chain, int chainLength, Obrotro.TrustFabric.ClientSDK.RevocationPolicy revocationPolicy)
        {
            // Only the first chainLength - 1 entries are passed for revocation checking. The last
            // entry acts as the issuer in pIssuerCert and is never itself checked. For a chain of
            // 3 (leaf, intermediate, root) the array holds the leaf and the intermediate. With a
            // chain of 1 the array is empty and a count of zero is passed.
            IntPtr[] apvo = new IntPtr[chainLength - 1];
            for (int i = 0; i < chainLength - 1; i++)
            {
                apvo[i] = chain[i].X509Certificate2.Handle;
            }

            /* Structure to Receive & Check status of revocation */
            CERT_REVOCATION_STATUS CertRevocationStatus = new CERT_REVOCATION_STATUS();
            CertRevocationStatus.cbSize = (uint)Marshal.SizeOf(CertRevocationStatus);
            CertRevocationStatus.dwError = 0;
            CertRevocationStatus.dwFreshnessTime = 0;
            CertRevocationStatus.dwIndex = 0;
            CertRevocationStatus.dwReason = 0;
            CertRevocationStatus.fHasFreshnessTime = 0;

            /* Structure to pass parameters for revocation checking */
            CERT_REVOCATION_PARA CertRevPara = new CERT_REVOCATION_PARA();
            CertRevPara.cbSize = (uint)Marshal.SizeOf(CertRevPara);
            // With CERT_VERIFY_REV_CHAIN_FLAG, each context's issuer is taken to be the next
            // context in the array. The final context's issuer comes from pIssuerCert, so this
            // must be the chain entry directly above the last one passed.
            CertRevPara.pIssuerCert = chain[chainLength - 1].X509Certificate2.Handle;
            if (crlStore != null)
            {
                CertRevPara.hCrlStore = crlStore.StoreHandle;
            }

            // Both structs are boxed and pinned so the native call gets stable addresses. The
            // handles must be freed on every path, which is why the call sits in try/finally.
            GCHandle pinStatus = GCHandle.Alloc(CertRevocationStatus, GCHandleType.Pinned);
            GCHandle pinPara = GCHandle.Alloc(CertRevPara, GCHandleType.Pinned);
            try
            {
                // The chain flag makes the array be read as leaf-to-issuer order. Under
                // NoNetworkAccess, the cache-only flag is added so the call relies on cached or
                // store CRLs and does no retrieval of its own.
                if (CertVerifyRevocation(X509_ASN_ENCODING, CERT_CONTEXT_REVOCATION_TYPE, (uint)chainLength - 1, apvo, ((CERT_VERIFY_REV_CHAIN_FLAG) | ((revocationPolicy == Obrotro.TrustFabric.ClientSDK.RevocationPolicy.NoNetworkAccess) ? CERT_VERIFY_CACHE_ONLY_BASED_REVOCATION : 0)), pinPara.AddrOfPinnedObject(), pinStatus.AddrOfPinnedObject()))
                {
                    return true;
                }
                else
                {
                    uint errorCode = (uint)Marshal.GetLastWin32Error();
                    // the native call filled in the pinned copy, not the local struct
                    CertRevocationStatus = (CERT_REVOCATION_STATUS)pinStatus.Target;
                    // Only three error codes are handled specially. REVOKED always throws. OFFLINE
                    // returns false so the caller may download CRLs. NO_REVOCATION_CHECK returns
                    // false unless the policy is MustCheck. Any other code throws regardless of
                    // policy.
                    switch (errorCode)
                    {
                        case CRYPT_E_REVOKED:
                            Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceError("RunRevocationCheck - certificate found revoked: {0}", chain[CertRevocationStatus.dwIndex].AllNames);
                            throw new ObrotroCertificateException(ObrotroException.ErrorCode.SSL_CERTIFICATE_VERIFY_EXCEPTION_REVOKED, 
                                chain[CertRevocationStatus.dwIndex].AllNames, 
                                chain[CertRevocationStatus.dwIndex+1].AllNames, 
                                CertRevocationStatus.dwReason);
                        case CRYPT_E_REVOCATION_OFFLINE: 
                            Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("RunRevocationCheck - some CRLs missing");
                            return false;
                        case CRYPT_E_NO_REVOCATION_CHECK:
                            if (revocationPolicy != Obrotro.TrustFabric.ClientSDK.RevocationPolicy.MustCheck) 
                            {
                                return false;
                            } 
                            throw new Exception("Revocation check failed. Reason " + errorCode.ToString());
                    }
                    Obrotro.TrustFabric.ClientSDK.TraceModules.Core.TraceInformation("RunRevocationCheck - check error {0}", errorCode);
                    throw new Exception("Revocation check failed.  Reason " + errorCode.ToString());
                }
            }
            finally
            {
                pinStatus.Free();
                pinPara.Free();
            }
        }

        /// <summary>
        /// Utility class to assist with certificate sorting
        /// </summary>
        private class NewestCertificateComparer : Comparer<Certificate>
        {
            public override int Compare(Certificate x, Certificate y)
            {
                // Ascending by NotBefore: a negative result puts the earlier certificate first.
                return x.X509Certificate2.NotBefore.CompareTo(y.X509Certificate2.NotBefore);
            }
        }
    }
}
