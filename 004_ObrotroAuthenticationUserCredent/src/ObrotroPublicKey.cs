/*
 * Defines two WCF data contracts. The first carries a public key and its X.509 certificate as raw
 * byte arrays. The second carries one flag per kind of credential: password, certificate, remote
 * CSP, smartcard enrolment and virtual smartcard.
 */
using System.Runtime.Serialization;

namespace Obrotro.Authentication.UserCredentialServices
{
    /// <summary>
    /// Members are serialized under the property names, so renaming a property changes the
    /// contract, while renaming a private field does not.
    /// </summary>
    [DataContract]
    public class ObrotroPublicKey
    {
        private byte[] x509Certificate;
        private byte[] publicKey;

        [DataMember]
        public byte[] PublicKey
        {
            get { return publicKey; }
            set { publicKey = value; }
        }

        [DataMember]
        public byte[] X509Certificate
        {
            get { return x509Certificate; }
            set { x509Certificate = value; }
        }

    }

    /// <summary>
    /// A flag that a sender omits keeps the field default of false after deserialization.
    /// </summary>
    [DataContract]
    public class AvailableCredentials
    {
        private bool password;
        private bool certificate;
        private bool remoteCspAccess;
        private bool smartcardEnrol;
        private bool virtualSmartcard;

        [DataMember]
        public bool IsPasswordAvailable
        {
            get { return password;  }
            set { password = value; }
        }

        [DataMember]
        public bool IsCertificateAvailable
        {
            get { return certificate; }
            set { certificate = value; }
        }

        [DataMember]
        public bool IsRemoteCspAvailable
        {
            get { return remoteCspAccess; }
            set { remoteCspAccess = value; }
        }

        [DataMember]
        public bool IsSmartcardEnrolmentAvailable
        {
            get { return smartcardEnrol; }
            set { smartcardEnrol = value; }
        }

        [DataMember]
        public bool IsVirtualSmartcardAvailable
        {
            get { return virtualSmartcard; }
            set { virtualSmartcard = value; }
        }
    }
}
