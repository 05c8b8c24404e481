/*
 * Caches one SessionCache per user for a fixed validity period, keyed by a UserKey built from an
 * AccessToken's type, account identity and password. Entries are timestamped when put, and get
 * returns null once an entry is older than the validity period. Put and remove purge all expired
 * entries under the write lock and dispose their keys, which clears the copied password
 * characters. Tokens with no account identity are neither stored nor found. Lookups take only a
 * read lock, so several can run together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.CoreUtilities;
using LockingHelpers = Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;

namespace com.obrotro.wing.core.mpssourceimpl
{
    internal class TimedAppSessionCache
    {
        /// <summary>
        /// How long an entry stays usable after it was put; TimestampedSessionData.IsValid compares
        /// against it with strict less-than.
        /// </summary>
        private readonly TimeSpan validityPeriod;
        private readonly Dictionary<UserKey, TimestampedSessionData> sessionCacheList = new Dictionary<UserKey, TimestampedSessionData>();
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        public TimedAppSessionCache(TimeSpan validityPeriod)
        {
            this.validityPeriod = validityPeriod;
        }

        public void put(AccessToken token, SessionCache sessionCache)
        {
            // The timestamp is taken here, before the lock is entered, so the validity period
            // counts from this moment.
            var ttarget = new TimestampedSessionData(sessionCache);
            var tcUser = UserKey.makeUserKey(token);

            if (tcUser == null) return; // we don't want to cache against a null user

            using (var wrl = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                wrl.EnterWriteLock();
                // Purging on each write keeps expired entries from piling up, and it needs the
                // write lock because it changes the dictionary.
                purge();
                // The indexer replaces any entry for an equal key, so a user has at most one
                // cached SessionCache.
                sessionCacheList[tcUser] = ttarget;
            }
        }

        public SessionCache get(AccessToken token)
        {
            TimestampedSessionData ttarget = null;
            var tcUser = UserKey.makeUserKey(token);
            if (tcUser != null)
            {
                using (var rrl = new LockingHelpers.ReadLocker(readerWriterLock))
                {
                    rrl.EnterReadLock();
                    sessionCacheList.TryGetValue(tcUser, out ttarget);
                }
            }

            // just return null if we don't have any valid data
            SessionCache retVal = null;
            // Expired entries are not removed here, because only the read lock was held; they stay
            // until the next put or remove purges them. With a 5-minute period, an entry put at
            // 10:00 is returned until just before 10:05.
            if (ttarget?.IsValid(validityPeriod) == true)
            {
                retVal = ttarget.SessionCache;
            }
            return retVal;
        }

        public void remove(AccessToken token)
        {
            using (var wrl = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                wrl.EnterWriteLock();
                // The purge runs even when the token yields no key.
                purge();
                var tcUser = UserKey.makeUserKey(token);
                if (tcUser != null)
                {
                    sessionCacheList.Remove(tcUser);
                }
            }
        }

        private void purge()
        {
            // ToList copies the expired pairs first, because removing from a Dictionary while
            // enumerating it would throw.
            var expired = sessionCacheList.Where(sle => !sle.Value.IsValid(validityPeriod)).ToList();
            foreach (var se in expired)
            {
                sessionCacheList.Remove(se.Key);
                // A key disposed a second time throws from CheckValid.
                se.Key.Dispose();
            }
        }
    }

    /// <summary>
    /// Two keys are equal only when token type, account, authority, authority type and password all
    /// match.
    /// </summary>
    class UserKey : IDisposable
    {
        private readonly Type tokenType;

        [NonSerialized]
        private char[] password;

        private readonly AccountIdentity identity;

        /// <summary>
        /// Set to false by Dispose; after that, Dispose throws and ToString reports the password as
        /// disposed.
        /// </summary>
        private bool valid;

        private string Account => identity.getAccount();
        private string Authority => identity.getAuthority();
        private string AuthorityType => identity.getAuthorityType();

        public override int GetHashCode()
        {
            // Hashing only the account agrees with Equals, since equal keys always share an
            // account; keys that differ only in the other fields share a bucket and are told apart
            // by Equals.
            return Account.GetHashCode();
        }

        private UserKey(AccessToken token, AccountIdentity identity)
        {
            tokenType = token.GetType();
            if (token is PasswordBasedToken)
            {
                // The password is copied into a char array so that Dispose can overwrite it; other
                // token types leave it null.
                password = ((PasswordBasedToken) token).Password.ToCharArray();
            }

            this.identity = identity;
            valid = true;
        }

        public static UserKey makeUserKey(AccessToken token)
        {
            UserKey retVal = null;
            // A null token, or one with no account identity, gives a null key, which callers treat
            // as having no cache entry.
            var ident = token?.AccountIdentity;
            if (ident != null)
            {
                retVal = new UserKey(token, ident);
            }
            return retVal;
        }

        public override bool Equals(object o)
        {
            var otherKey = o as UserKey;
            if (otherKey == null)
            {
                return false;
            }

            return otherKey.tokenType == tokenType
                   && otherKey.Account == Account
                   && otherKey.Authority == Authority
                   && otherKey.AuthorityType == AuthorityType
                   && CtxArrays.AreEqual(otherKey.password, password);
        }

        public override string ToString()
        {
            string passwordStatus;
            // No password characters are ever shown: empty when there is no password, a marker
            // once disposed, otherwise asterisks.
            if (password == null)
            {
                passwordStatus = String.Empty;
            }
            else if (!valid)
            {
                passwordStatus = "[disposed]";
            }
            else
            {
                passwordStatus = "****";
            }

            return $"UserKey({identity},{passwordStatus})";
        }

        private void CheckValid()
        {
            if (!valid)
            {
                throw new InvalidOperationException("Method called on destroyed UserKey");
            }
        }
        
        public void Dispose()
        {
            CheckValid();
            valid = false;

            if (password != null)
            {
                // Each character is overwritten with '\0' before the reference is dropped, so the
                // array no longer holds the password.
                for (int i = 0; i < password.Length; ++i)
                {
                    password[i] = '\0';
                }
            }
            password = null;
        }
    }

    /// <summary>
    /// The timestamp is fixed at construction, so putting again is the only way to renew an entry.
    /// </summary>
    internal class TimestampedSessionData
    {
        private readonly DateTime timestamp;

        public TimestampedSessionData(SessionCache sessionCache)
        {
            this.SessionCache = sessionCache;
            this.timestamp = SystemTime.Now;
        }

        public SessionCache SessionCache { get; private set; }

        public bool IsValid(TimeSpan validityPeriod)
        {
            // Strict less-than: an entry exactly validityPeriod old is already invalid.
            return SystemTime.Now - this.timestamp < validityPeriod;
        }
    }

}
