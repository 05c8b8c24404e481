namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    using System;
    using CoreUtilities;
    using Framework;

    /// <summary>
    /// Represents an Entry being stored by the Access Service
    /// </summary>
    public class Entry
    {
        /// <summary>
        /// Default lifetime for an entry if none is supplied
        /// </summary>
        public static readonly TimeSpan DefaultLifetime = 30.Minutes();

        /// <summary>
        /// Window within which an Entry will be considered to be still valid.
        /// </summary>
        protected static readonly TimeSpan Skew = Framework.Settings.ClockSkew.Allowed;

        private readonly DateTime expires;
        /// <summary>
        /// Expiry plus Skew. Expired compares against this value, not against Expires.
        /// </summary>
        private readonly DateTime internalExpires;
        private byte[] encryptedPassword;

        /// <summary>
        /// Initializes a new instance of the <see cref="Entry"/> class.
        /// </summary>
        /// <param name="encryptedPassword">The encrypted password.</param>
        public Entry(byte[] encryptedPassword)
            : this(DefaultLifetime, encryptedPassword)
        {
        }

        /// <summary>Constructor used by generic purpose wallet to accept an already computed expiry</summary>
        /// <param name="expires">The expires.</param>
        /// <param name="encryptedPassword">The encrypted password.</param>
        public Entry(DateTime expires, byte[] encryptedPassword)
        {
            this.EncryptedPassword = encryptedPassword;
            this.expires = expires;
            // Example: expires at 10:00 with a 2-minute Skew gives an internal expiry of 10:02.
            this.internalExpires = expires + Skew;
        }

        /// <summary>Determines whether the provided time as expired or not.</summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>
        ///   <c>true</c> if [has expired] [the specified date time]; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasExpired(DateTime dateTime)
        {
            // Same window as Expired. With a 2-minute Skew, a time of 10:00 counts as expired only
            // once now is after 10:02.
            return dateTime.ToUniversalTime() < SystemTime.Now.ToUniversalTime() - Skew;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Entry"/> class.
        /// </summary>
        /// <param name="lifetime">The lifetime of the entry.</param>
        /// <param name="encryptedPassword">The encrypted password.</param>
        public Entry(TimeSpan lifetime, byte[] encryptedPassword)
        {
            // A zero lifetime is accepted; such an entry stays valid only for the Skew window.
            if (lifetime < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("lifetime");
            }

            this.EncryptedPassword = encryptedPassword;
            // Stored in UTC, so Expired can compare it directly with the current UTC time.
            this.expires = SystemTime.Now.ToUniversalTime().Add(lifetime);
            this.internalExpires = this.expires + Skew;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="Entry"/> class.
        /// </summary>
        ~Entry()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the encrypted password.
        /// </summary>
        /// <value>The encrypted password.</value>
        public byte[] EncryptedPassword
        {
            get
            {
                // Returns the stored array, not a copy. A caller holding it sees zeros after
                // Delete or Dispose, then the getter returns null.
                return this.encryptedPassword;
            }

            private set
            {
                // The entry keeps its own copy, so wiping it never touches the caller's array, and
                // the reverse.
                this.encryptedPassword = value == null ? null : value.CloneArrary();
            }
        }

        /// <summary>
        /// Gets the expiration date of entry.
        /// </summary>
        /// <value>Expires.</value>
        public DateTime Expires
        {
            get
            {
                return this.expires;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this had expired.
        /// </summary>
        /// <value><c>true</c> if expired; otherwise, <c>false</c>.</value>
        public bool Expired
        {
            get
            {
                // The comparison is strict, so at exactly the internal expiry the entry is still
                // valid.
                return SystemTime.Now.ToUniversalTime() > this.internalExpires;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is deleted.
        /// </summary>
        /// <value><c>true</c> if deleted; otherwise, <c>false</c>.</value>
        public bool Deleted { get; private set; }

        /// <summary>
        /// Deletes this entry. The entry will remain in memory, but will be useless.
        /// </summary>
        public void Delete()
        {
            // A repeated Delete returns without taking the lock.
            if (this.Deleted)
            {
                return;
            }

            lock (this)
            {
                // Cleared before Deleted is set, so a reader that sees Deleted true finds the
                // password already gone.
                this.ClearSensitiveData();
                this.Deleted = true;
            }
        }

        /// <summary>
        /// Implementation of the Dispose pattern
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizer implementation.
        /// </summary>
        /// <param name="disposing">If true, will dispose itself.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Clears on both paths, because the only resource is a managed array.
            this.ClearSensitiveData();
        }

        /// <summary>
        /// Clears any sensitive data from memory.
        /// </summary>
        protected void ClearSensitiveData()
        {
            if (this.encryptedPassword == null)
            {
                return;
            }

            // Zeroed before the reference is dropped, so the bytes do not stay readable until
            // garbage collection.
            Array.Clear(this.encryptedPassword, 0, this.encryptedPassword.Length);

            this.encryptedPassword = null;
        }
    }
}
