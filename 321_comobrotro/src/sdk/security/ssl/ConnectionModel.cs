/*
 * Wraps the SSL library's connection model, which carries the expected server common name and the
 * certificate revocation policy. getDotNetConnectionModel hands out the inner object itself, so
 * setter calls made afterwards are visible to whoever holds it.
 */
using System;
using com.obrotro.sslsdk.dotnet;

namespace com.obrotro.sdk.security.ssl
{
    public class ConnectionModel : ICloneable
    {
        private readonly com.obrotro.sslsdk.dotnet.ConnectionModel inner;

        /// <summary>
        /// New models start with revocation policy value 0, and this class sets no common name for
        /// them.
        /// </summary>
        public ConnectionModel() : this(CreateDefaultInnerConnectionModel())
        {
        }

        private ConnectionModel(com.obrotro.sslsdk.dotnet.ConnectionModel inner)
        {
            this.inner = inner;
        }

        public ConnectionModel(String commonName, com.obrotro.sslsdk.dotnet.ConnectionModel.RevocationPolicyTypes certRevocationPolicy)
            : this()
        {
            setCommonName(commonName);
            setRevocationPolicy(certRevocationPolicy);
        }

        public com.obrotro.sslsdk.dotnet.ConnectionModel getDotNetConnectionModel()
        {
            return inner;
        }

        public void setCommonName(String commonName)
        {
            inner.Commonname = commonName;
        }

        public void setRevocationPolicy(com.obrotro.sslsdk.dotnet.ConnectionModel.RevocationPolicyTypes revocationPolicy)
        {
            inner.RevocationPolicy = revocationPolicy;
        }

        private static com.obrotro.sslsdk.dotnet.ConnectionModel CreateDefaultInnerConnectionModel()
        {
            return new com.obrotro.sslsdk.dotnet.ConnectionModel
            {
                RevocationPolicy = (com.obrotro.sslsdk.dotnet.ConnectionModel.RevocationPolicyTypes)0
            };
        }

        public override string ToString()
        {
            return inner.ToString();
        }

        /// <summary>
        /// Equality compares the revocation policy by its name text and the common name;
        /// LocalStoreOnly is not compared, though Clone copies it.
        /// </summary>
        public override bool Equals(object other)
        {
            var model = other as ConnectionModel;
            return model != null
                   && inner.RevocationPolicy.ToString() == model.inner.RevocationPolicy.ToString()
                   && inner.Commonname == model.inner.Commonname;
        }

        public override int GetHashCode()
        {
            return inner.RevocationPolicy.ToString().GetHashCode() ^ inner.Commonname.GetHashCode();
        }

        /// <summary>
        /// Clone builds a fresh inner model, so setters called on the copy leave the original
        /// unchanged.
        /// </summary>
        public object Clone()
        {
            var newInnerModel = new com.obrotro.sslsdk.dotnet.ConnectionModel
                {
                    RevocationPolicy = inner.RevocationPolicy,
                    Commonname = inner.Commonname,
                    LocalStoreOnly = inner.LocalStoreOnly
                };
            return new ConnectionModel(newInnerModel);
        }
    }
}
