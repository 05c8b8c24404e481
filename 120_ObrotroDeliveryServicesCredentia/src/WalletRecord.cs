namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Represents a record stored in the CredentialsWallet</summary>
    [DataContract]
    public class WalletRecord : IDisposable
    {
        /// <summary>
        /// Starts empty rather than null, so a record built without arguments returns an empty
        /// array until one is set.
        /// </summary>
        private byte[] encryptedPassword = new byte[0];

        /// <summary>Initializes a new instance of the <see cref="WalletRecord"/> class.</summary>
        public WalletRecord()
        {
        }

        /// <summary>Initializes a new instance of the WalletRecord class</summary>
        public WalletRecord(Entry entry, Index index)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            if (index == null)
            {
                throw new ArgumentNullException("index");
            }

            this.Index = index;
            // The entry's getter returns its own array and this setter copies it. The record keeps
            // a separate copy that is not wiped when the entry is deleted.
            this.EncryptedPassword = entry.EncryptedPassword;
            this.Expires = entry.Expires;
        }

        /// <summary>Destructor</summary>
        ~WalletRecord()
        {
            this.Dispose(false);
        }

        /// <summary>Gets or sets the Index</summary>
        public Index Index { get; set; }

        /// <summary>Gets or sets the raw index, used during Data Contract serialization only</summary>
        [DataMember]
        public byte[] RawIndex
        {
            get
            {
                // Throws NullReferenceException if Index was never set.
                return this.Index.InnerIndex;
            }

            set
            {
                // Copies the value and throws ArgumentNullException on null, so a deserialized
                // record always owns its index bytes.
                this.Index = new Index(value);
            }
        }

        /// <summary>Gets or sets the EncryptedPassword</summary>
        [DataMember]
        public byte[] EncryptedPassword
        {
            get
            {
                if (this.encryptedPassword == null)
                {
                    return null;
                }

                // Every read hands out a fresh copy of the password. The caller owns that copy and
                // must wipe it; wiping the record does not reach it.
                return this.encryptedPassword.CloneArrary();
            }

            set
            {
                this.encryptedPassword = value == null ? null : value.CloneArrary();
            }
        }

        /// <summary>Gets or sets the Expires date</summary>
        [DataMember]
        public DateTime Expires { get; set; }

        /// <summary>Implements Dispose as part of IDisposable</summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Dispose derived method</summary>
        /// <param name="disposing">true if disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // Clears on both paths, because the only resource is a managed array.
            this.ClearSensitiveData();
        }

        private void ClearSensitiveData()
        {
            if (this.encryptedPassword == null)
            {
                return;
            }

            // Zeroed before the reference is dropped, so the bytes do not stay readable until
            // garbage collection. After this the getter returns null.
            Array.Clear(this.encryptedPassword, 0, this.encryptedPassword.Length);
            this.encryptedPassword = null;
        }
    }
}
