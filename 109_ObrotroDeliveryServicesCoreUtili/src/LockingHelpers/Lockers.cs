using System;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities.LockingHelpers
{
    /// <summary>
    /// Scopes a read lock of a <see cref="ReaderWriterLockSlim"/>: the lock is entered explicitly and
    /// released on dispose, if it was taken.
    /// </summary>
    public sealed class ReadLocker : IDisposable
    {
        private readonly ReaderWriterLockSlim rwLock;
        private bool held;

        public ReadLocker(ReaderWriterLockSlim rwLock)
        {
            if (rwLock == null) throw new ArgumentNullException("rwLock");
            this.rwLock = rwLock;
        }

        public void EnterReadLock()
        {
            rwLock.EnterReadLock();
            held = true;
        }

        public void Dispose()
        {
            if (held)
            {
                held = false;
                rwLock.ExitReadLock();
            }
        }
    }

    /// <summary>
    /// Scopes a write lock of a <see cref="ReaderWriterLockSlim"/>; released on dispose if taken.
    /// </summary>
    public sealed class WriteLocker : IDisposable
    {
        private readonly ReaderWriterLockSlim rwLock;
        private bool held;

        public WriteLocker(ReaderWriterLockSlim rwLock)
        {
            if (rwLock == null) throw new ArgumentNullException("rwLock");
            this.rwLock = rwLock;
        }

        public void EnterWriteLock()
        {
            rwLock.EnterWriteLock();
            held = true;
        }

        public bool TryEnterWriteLock(TimeSpan timeout)
        {
            held = rwLock.TryEnterWriteLock(timeout);
            return held;
        }

        public void Dispose()
        {
            if (held)
            {
                held = false;
                rwLock.ExitWriteLock();
            }
        }
    }

    /// <summary>
    /// Scopes an upgradeable read lock of a <see cref="ReaderWriterLockSlim"/>; released on dispose if taken.
    /// </summary>
    public sealed class UpgradeableReadLocker : IDisposable
    {
        private readonly ReaderWriterLockSlim rwLock;
        private bool held;

        public UpgradeableReadLocker(ReaderWriterLockSlim rwLock)
        {
            if (rwLock == null) throw new ArgumentNullException("rwLock");
            this.rwLock = rwLock;
        }

        public void EnterUpgradeableReadLock()
        {
            rwLock.EnterUpgradeableReadLock();
            held = true;
        }

        public void Dispose()
        {
            if (held)
            {
                held = false;
                rwLock.ExitUpgradeableReadLock();
            }
        }
    }
}
