namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// What a client connection expects of the server's certificate: the host name, the
    /// revocation checking and which certificate stores to trust.
    /// </summary>
    public class ConnectionModel
    {
        public enum RevocationPolicyTypes
        {
            NoCheck = 0,
            FullCheck,
            MustCheck,
            NoNetAccess,

            REVOCATION_POLICY_FULL_CHECK = FullCheck,
            REVOCATION_POLICY_MUST_CHECK = MustCheck
        }

        /// <summary>The host name the certificate must carry.</summary>
        public string Commonname { get; set; }

        public RevocationPolicyTypes RevocationPolicy { get; set; }

        /// <summary>Trust the machine's certificate stores rather than the current user's.</summary>
        public bool LocalStoreOnly { get; set; }

        /// <summary>The revocation policy as the certificate chain policy names it.</summary>
        public Obrotro.TrustFabric.ClientSDK.RevocationPolicy RevocationPolicyTF
        {
            get
            {
                switch (RevocationPolicy)
                {
                    case RevocationPolicyTypes.FullCheck:
                        return Obrotro.TrustFabric.ClientSDK.RevocationPolicy.FullCheck;
                    case RevocationPolicyTypes.MustCheck:
                        return Obrotro.TrustFabric.ClientSDK.RevocationPolicy.MustCheck;
                    case RevocationPolicyTypes.NoNetAccess:
                        return Obrotro.TrustFabric.ClientSDK.RevocationPolicy.NoNetworkAccess;
                    default:
                        return Obrotro.TrustFabric.ClientSDK.RevocationPolicy.None;
                }
            }
        }
    }
}
