using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Utilities;
using com.obrotro.sdk.security;
using com.obrotro.sdk.security.ssl;

namespace com.obrotro.wing.core.xmlclient.socketpool
{

    /// <summary>
    /// Manages a collection of pools of sockets to independent remote end-points, keyed on host and port.
    /// </summary>
    internal class SocketPoolManager
    {
        #region Construction and start

        public SocketPoolManager(int minPooledSockets, int socketTimeoutMillis)
        {
            Tracer.WriteInformation("Create socket pool min-size:{0} socket-timeout:{1}ms", minPooledSockets, socketTimeoutMillis);

            minimumPoolSize = minPooledSockets;
            this.socketTimeoutMillis = socketTimeoutMillis;

            // The adjuster thread is static: only the first manager starts it, and it reads that
            // manager's minimum size and disposed flag.
            if (poolAdjuster == null)
            {
                lock (poolAdjusterLock)
                {
                    if (poolAdjuster == null)
                    {
                        // this thread adjusts the size of the pool of sockets to each host and port, retiring unneeded ones, and making sure there are enough to hand out right away
                        Tracer.WriteVerbose("Starting socket pool adjuster thread");
                        var thread = new Thread(AdjustPoolThreadRun) { IsBackground = true };
                        thread.Start();
                        // The barrier makes the started thread visible before poolAdjuster is
                        // published for the unlocked check above.
                        Thread.MemoryBarrier();
                        poolAdjuster = thread;
                    }
                }
            }
        }

        #endregion Construction and start

        /// <summary>
        /// Gets a pooled socket to the given host and port.
        /// </summary>
        /// <param name="host"> the remote host </param>
        /// <param name="port"> the remote port </param>
        /// <returns> the socket </returns>
        public IWingSocket getSocket(string host, int port, int socketCreationTimeoutMillis)
        {
            var key = new SocketKey(host, port);
            return getSocketInternal(key, socketCreationTimeoutMillis);
        }

        public IWingSocket getSslSocket(string host, int port, ConnectionModel model, int socketCreationTimeoutMillis)
        {
            var key = new SslSocketKey(host, port, model);
            return getSocketInternal(key, socketCreationTimeoutMillis);
        }

        public IWingSocket getMultiplexedSslSocket(string relayHost, int relayPort, string finalHost, int finalPort, ConnectionModel model, int socketCreationTimeoutMillis)
        {
            var key = new MultiplexedSslSocketKey(relayHost, relayPort, finalHost, finalPort, model);
            return getSocketInternal(key, socketCreationTimeoutMillis);
        }

        private IWingSocket getSocketInternal(SocketKey key, int socketCreationTimeoutMillis)
        {
            var pool = getOrCreateSocketPoolForKey(key);

            ObrotroPooledSocket ret = pool.getSocket(socketCreationTimeoutMillis);
            // This overrides the creation timeout so that every pooled socket handed out gets the
            // configured read timeout.
            ret.SoTimeout = socketTimeoutMillis;

            return ret;
        }

        private static void AddSocketPoolKey(SocketKey key)
        {
            try
            {
                keyMapLock.EnterWriteLock();

                if (!keyToPoolMap.ContainsKey(key))
                {
                    keyToPoolMap.Add(key, new SocketPool(key));
                }
            }
            finally
            {
                keyMapLock.ExitWriteLock();
            }
        }

        private static SocketPool getOrCreateSocketPoolForKey(SocketKey key)
        {
            try
            {
                // The upgradeable read lock lets AddSocketPoolKey take the write lock on the same
                // thread, which only works if keyMapLock allows this upgrade.
                keyMapLock.EnterUpgradeableReadLock();

                if (!keyToPoolMap.ContainsKey(key))
                {
                    AddSocketPoolKey(key);
                }
                return keyToPoolMap[key];
            }
            finally
            {
                keyMapLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Dump the given socket and replace it with a new one.
        /// </summary>
        /// <param name="ret"> the socket to be removed and replaced </param>
        public void replaceSocket(ObrotroPooledSocket ret, int socketCreationTimeoutMillis)
        {
            if (ret == null)
                throw new ArgumentNullException("ret");

            var pool = getOrCreateSocketPoolForKey(ret.Key);
            pool.replaceSocket(ret, socketCreationTimeoutMillis);
        }

        /// <summary>
        /// Returns a copy of the list of pools, which may be iterated over without locking without any possibility of an error caused by pool removal.
        /// </summary>
        /// <returns> the list </returns>
        private static IEnumerable<SocketPool> GetPoolList()
        {
            try
            {
                keyMapLock.EnterReadLock();

                // The snapshot lets the adjuster run slow connects without holding the map lock.
                return keyToPoolMap.Values.ToArray();
            }
            finally
            {
                keyMapLock.ExitReadLock();
            }
        }

        // NB: this thread function must not stop processing for exceptions
        private void AdjustPoolThreadRun()
        {
            while (!disposed)
            {
                Tracer.WriteInformation("Adjusting SocketPools");
                try
                {
                    foreach (var pool in GetPoolList())
                    {
                        // -1 is passed as the connect timeout for every socket the adjuster
                        // creates.
                        pool.AdjustPoolSize(minimumPoolSize, -1);
                    }
                    // The sleep is inside the try block, so a loop that keeps throwing would retry
                    // with no pause.
                    Thread.Sleep(WAIT_TIME);
                }
                catch (Exception e)
                {
                    Tracer.WriteInformation("AdjustPoolThreadRun() unexpected exception: {0}", e);
                }
            }
            Tracer.WriteInformation("Exiting AdjustThreadPool runner");
        }

        private static readonly Tracer Tracer = WingTraceHelper.SocketPoolTracer;

        private static readonly Dictionary<SocketKey, SocketPool> keyToPoolMap = new Dictionary<SocketKey, SocketPool>();

        private static readonly ReaderWriterLockSlim keyMapLock = new ReaderWriterLockSlim();

        private static readonly object poolAdjusterLock = new object();

        internal int minimumPoolSize;
        private readonly int socketTimeoutMillis; // in ms

        #region Destruction

        public void destroySocket(ObrotroPooledSocket pooledSocket)
        {
            // If the pool was removed by dispose, this creates a new empty pool just to do a
            // removal that has nothing to remove.
            var pool = getOrCreateSocketPoolForKey(pooledSocket.Key);
            pool.removeSocket(pooledSocket);
        }

        public void dispose()
        {
            Tracer.WriteInformation("dispose()");
            try
            {
                keyMapLock.EnterWriteLock();

                foreach (var socketPool in keyToPoolMap)
                {
                    socketPool.Value.dispose();
                }

                // The maps are static, so this clears the pools of every manager, not only this
                // one's.
                keyToPoolMap.Clear();
                // Setting the flag also ends the shared adjuster thread, and nothing here starts a
                // new one while poolAdjuster stays set.
                disposed = true;
            }
            finally
            {
                keyMapLock.ExitWriteLock();
            }
            Tracer.WriteInformation("dispose() exit");
        }

        private volatile bool disposed;

        #endregion Destruction

        private static Thread poolAdjuster;

        private static readonly TimeSpan WAIT_TIME = TimeSpan.FromSeconds(10);
    }
}
