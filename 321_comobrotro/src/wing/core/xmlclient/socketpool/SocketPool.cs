/*
 * Holds the connections for one SocketKey, split into a set of idle wrappers and a map of
 * checked-out wrappers with their deadlines, both guarded by poolLock. getSocket hands out an idle
 * socket or connects a new one, returnSocket moves it back, and removeSocket stops tracking it.
 * replaceSocket swaps a dead connection inside an existing ObrotroPooledSocket, so the wrapper a
 * caller holds stays valid. AdjustPoolSize, called every ten seconds by SocketPoolManager's
 * adjuster thread, kills sockets held past their deadline and grows or shrinks the idle set toward
 * a 35% ready share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Utilities;
using com.obrotro.sdk.security;

namespace com.obrotro.wing.core.xmlclient.socketpool
{



    /// <summary>
    /// A pool of Sockets to a single host and port.      
    /// </summary>
    internal class SocketPool
    {
        /// <summary>
        /// Constructs a SocketPool from the given arguments.
        /// </summary>
        /// <param name="key"> the host and port to create sockets to. </param>
        public SocketPool(SocketKey key)
        {
            poolNum = poolCount++;
            this.key = key;

            // An exact type comparison picks the connect function once. The lambda captures the
            // key's fields, so every socket in this pool goes to the same endpoint.
            Type keyType = key.GetType();
            if (keyType == typeof(MultiplexedSslSocketKey))
            {
                MultiplexedSslSocketKey mkey = (MultiplexedSslSocketKey)key;
                CreateSocketInternal = connectTimeout => SslSocketFactory.createMultiplexedSslSocket(
                    mkey.proxy,
                    mkey.proxyPort,
                    mkey.host,
                    mkey.port,
                    mkey.model,
                    connectTimeout
                    );
            }
            else if (keyType == typeof(SslSocketKey))
            {
                SslSocketKey skey = (SslSocketKey)key;
                CreateSocketInternal = connectTimeout => SslSocketFactory.createSslSocket(skey.host, skey.port, skey.model, connectTimeout);
            }
            else
            {
                // Any other key type gets a plain TCP socket from createLocalSocket, which first
                // tries local port 0 and then one from its own counter.
                CreateSocketInternal = connectTimeout => SocketFactory.createLocalSocket(key.host, key.port, connectTimeout);
            }
        }

        /// <summary>
        /// Returns a Socket to the caller, it may create a Socket or return an existing one.
        /// </summary>
        /// <returns> a Socket </returns>
        public ObrotroPooledSocket getSocket(int timeout)
        {
            Tracer.WriteInformation("getSocket() called by pool {0}", poolNum);

            // The write lock is taken even for the check, because the chosen socket must leave
            // socketsAvailable and enter socketsInUse as one step.
            poolLock.EnterWriteLock();

            try
            {
                if (socketsAvailable.Count > 0)
                {
                    // HashSet order is unspecified, so any idle socket may be handed out.
                    var ret = socketsAvailable.First();
                    socketsAvailable.Remove(ret);
                    // The deadline is 30 minutes after checkout. AdjustPoolSize kills sockets
                    // still checked out past it.
                    socketsInUse[ret] = SystemTime.Now + socketInUseTimeout;
                    Tracer.WriteInformation("getSocket({0}) exit pool {1}", ret.GetHashCode(), poolNum);

                    return ret;
                }
            }
            finally
            {
                poolLock.ExitWriteLock();
            }

            // With no idle socket the pool neither waits nor refuses. It connects a new one
            // outside the lock, so the connect itself does not hold poolLock.
            return createAndAssignSocket(timeout);
        }

        private ObrotroPooledSocket createAndAssignSocket(int timeout)
        {
            // A connect failure propagates to the caller and nothing is recorded.
            var newSocket = CreateSocket(timeout);

            poolLock.EnterWriteLock();
            try
            {
                socketsInUse[newSocket] = SystemTime.Now + socketInUseTimeout;
            }
            finally
            {
                poolLock.ExitWriteLock();
            }

            Tracer.WriteInformation("getSocket({0}) exit pool {1}", newSocket.GetHashCode(), poolNum);
            return newSocket;
        }

        /// <summary>
        /// Dump the given socket and replace it with a new one.
        /// </summary>
        public void replaceSocket(ObrotroPooledSocket socket, int timeout)
        {
            Tracer.WriteInformation("replaceSocket({0}) pool {1}", socket.GetHashCode(), poolNum);

            IWingSocket newGuy = null;
            try
            {
                // The old connection is closed first. The wrapper keeps its place in whichever
                // collection holds it, since only its inner socket changes.
                socket.kill();
                newGuy = CreateSocketInternal(timeout);
                socket.merge(newGuy);

                Tracer.WriteInformation("replaceSocket({0}) exit pool {1}", newGuy.GetHashCode(), poolNum);
                // Clearing newGuy marks success so the finally block leaves the merged socket
                // open.
                newGuy = null;
            }
            catch (Exception e)
            {
                // Failures are logged, not thrown. If the connect failed, the wrapper is left
                // holding the killed connection.
                Tracer.WriteError("Failed to replace socket impl: {0}", e);
            }
            finally
            {
                // Non-null here only when the connect succeeded but merge threw, so the unused new
                // connection is closed.
                if (newGuy != null)
                {
                    Tracer.WriteWarning("Failed to replace socket impl, closing repacement socket impl {0}", newGuy);

                    try
                    {
                        newGuy.Close();
                    }
                    catch (Exception x)
                    {
                        Tracer.WriteWarning("Failed to close socket impl: {0}", x);
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts the pool size. Closes expired sockets and repairs busy sockets if necessary.
        /// </summary>
        public void AdjustPoolSize(int minPoolSize, int createSocketTimeout)
        {
            Tracer.WriteInformation("AdjustPoolSize() called on pool {0}", poolNum);

            // The expiry scan runs on every 60th call; with the manager's 10-second sleep, that is
            // roughly every ten minutes.
            if ((++lastExpiry % 60) == 0)
            {
                using (var locker = new UpgradeableReadLocker(poolLock))
                {
                    locker.EnterUpgradeableReadLock();
                    var now = SystemTime.Now;
                    // The upgradeable lock lets the scan read socketsInUse and upgrade to the
                    // write lock only when something has expired.
                    var expiredSockets = socketsInUse.Where(x => x.Value < now).Select(x => x.Key).ToArray();
                    if (expiredSockets.Any())
                    {
                        Tracer.WriteError("AdjustPoolSize() found {0} expired in-use sockets (out of {1} in-use sockets)", expiredSockets.Length, socketsInUse.Count);
                        using (var locker2 = new WriteLocker(poolLock))
                        {
                            locker2.EnterWriteLock();
                            foreach (var expired in expiredSockets)
                            {
                                // Expired sockets leave tracking and are killed, but they are not
                                // put back in the idle set.
                                socketsInUse.Remove(expired);
                                try
                                {
                                    expired.kill();
                                }
                                catch (Exception ee)
                                {
                                    Tracer.WriteError("AdjustPoolSize() error killing expired socket: {0}", ee);
                                }
                            }
                        }
                    }
                }
            }

            using (var locker = new UpgradeableReadLocker(poolLock))
            {
                locker.EnterUpgradeableReadLock();
                var numberInUse = socketsInUse.Count;
                var numberAvailable = socketsAvailable.Count;
                var totalSockets = numberInUse + numberAvailable;

                // Share of idle sockets. With both collections empty this is 0/0, which is NaN,
                // and neither ratio comparison below is true.
                var readyRatio = numberAvailable/(double) totalSockets;
                Tracer.WriteInformation("AdjustPoolSize() stats: in use ({0}), available ({1}), ratio ({2})", numberInUse, numberAvailable, readyRatio);

                // Topping up to minPoolSize comes before the ratio rules; for example, 1 idle with
                // a minimum of 4 creates 3.
                if (numberAvailable < minPoolSize)
                {
                    grow((minPoolSize - numberAvailable), createSocketTimeout);
                    Tracer.WriteInformation("AdjustPoolSize() exit pool {0}", poolNum);
                    return;
                }

                // Needs more than 40% idle. lastShrink advances only while that holds, so
                // shrinking happens on the third qualifying call after a reset, or four calls
                // later if the shrink is skipped.
                if ((readyRatio) > (SOCKETS_READY_RATIO + MARGIN) && (++lastShrink) % 4 == 3)
                {
                    // Example: 20 idle and 10 in use give a ratio of 0.67, and fitForPool =
                    // (int)(20 - 7.0) = 13.
                    var fitForPool = (int)(numberAvailable - numberAvailable * SOCKETS_READY_RATIO);
                    // If 13 would leave fewer than the minimum idle, it becomes two below the
                    // surplus: with a minimum of 10, (20 - 10) - 2 = 8, leaving 12 idle.
                    if (numberAvailable - (fitForPool) < minPoolSize)
                        fitForPool = (numberAvailable - minPoolSize) - 2;

                    // A surplus under two is not closed, and lastShrink is not reset.
                    if (fitForPool < 2)
                    {
                        Tracer.WriteInformation("AdjustPoolSize()ns exit pool {0}", poolNum);
                        return;
                    }

                    shrink(fitForPool);

                    lastShrink = 0;
                }
                else if (readyRatio < (SOCKETS_READY_RATIO - MARGIN))
                {
                    // Grows toward 40% idle: 5 idle of 27 total (ratio 0.185) gives (int)(27 *
                    // 0.40 - 5) = (int)5.8 = 5 new sockets. Fewer than two are not created.
                    var toCreate = (int)((totalSockets * (SOCKETS_READY_RATIO + MARGIN)) - numberAvailable);

                    if (toCreate < 2)
                    {
                        Tracer.WriteInformation("AdjustPoolSize()ng exit pool {0}", poolNum);
                        return;
                    }

                    grow(toCreate, createSocketTimeout);
                }
            }

            Tracer.WriteInformation("AdjustPoolSize() exit pool {0}", poolNum);
        }

        /// <summary>
        /// Add the given number of sockets to the pool.
        /// </summary>
        /// <param name="socketsToCreate"> the number of new sockets to create. </param>
        private void grow(int socketsToCreate, int createSocketTimeout)
        {
            Tracer.WriteInformation("grow() pool {0} by {1}", poolNum, socketsToCreate);
            var newOnes = new List<ObrotroPooledSocket>(socketsToCreate);

            Tracer.WriteInformation("creating {0} sockets start", socketsToCreate);
            // Sockets connect one at a time. The first failure ends the loop, and the ones already
            // connected are still added, for example 3 of 5.
            try
            {
                for (var i = 0; i < socketsToCreate; i++)
                {
                    newOnes.Add(CreateSocket(createSocketTimeout));
                }
            }
            catch (Exception e)
            {
                Tracer.WriteInformation("Exception thrown when creating socket no. {0}: {1}", newOnes.Count, e);
            }

            Tracer.WriteInformation("creating sockets end; created {0} of {1}", newOnes.Count, socketsToCreate);

            if (newOnes.Count > 0)
            {
                poolLock.EnterWriteLock();
                try
                {
                    // New sockets join the idle set in one step under the write lock, after all
                    // connects have finished.
                    socketsAvailable.UnionWith(newOnes);
                }
                finally
                {
                    poolLock.ExitWriteLock();
                }
            }
            Tracer.WriteInformation("grow() exit pool {0}", poolNum);
        }

        /// <summary>
        /// Proactively close the given number of sockets to the pool.
        /// </summary>
        /// <param name="number"> the number of new sockets to close. </param>
        private void shrink(int number)
        {
            poolLock.EnterWriteLock();
            Tracer.WriteInformation("shrink() pool {0} by {1}", poolNum, number);
            try
            {
                // Takes arbitrary idle sockets; checked-out ones are never closed here.
                var takenFromAvailable = socketsAvailable.Take(number).ToList();

                foreach (var socket in takenFromAvailable)
                {
                    socketsAvailable.Remove(socket);
                    try
                    {
                        socket.kill();
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteError("kill socket({0}) failed:{1}", socket.GetHashCode(), e);
                    }
                }
            }
            finally
            {
                poolLock.ExitWriteLock();
            }
            Tracer.WriteInformation("shrink() exit pool {0}", poolNum);
        }

        /// <summary>
        /// Called from ObrotroPooledSocket.Close. The wrapper stays open and becomes available to
        /// the next getSocket.
        /// </summary>
        public void returnSocket(ObrotroPooledSocket obrotroPooledSocket)
        {
            Tracer.WriteInformation("returnSocket() pool {0}", poolNum);

            poolLock.EnterWriteLock();
            try
            {
                socketsInUse.Remove(obrotroPooledSocket);
                // Because socketsAvailable is a HashSet, returning the same wrapper twice leaves
                // one entry.
                socketsAvailable.Add(obrotroPooledSocket);
            }
            finally
            {
                poolLock.ExitWriteLock();
            }

            Tracer.WriteInformation("returnSocket() exit pool {0}", poolNum);
        }

        /// <summary>
        /// Stops tracking a checked-out socket without closing it and without adding it to the idle
        /// set. SocketPoolManager.destroySocket uses this path.
        /// </summary>
        public void removeSocket(ObrotroPooledSocket obrotroPooledSocket)
        {
            Tracer.WriteInformation("removeSocket() pool {0}", poolNum);

            poolLock.EnterWriteLock();
            try
            {
                socketsInUse.Remove(obrotroPooledSocket);
            }
            finally
            {
                poolLock.ExitWriteLock();
            }

            Tracer.WriteInformation("removeSocket() exit pool {0}", poolNum);
        }

        public void dispose()
        {
        }

        private delegate IWingSocket CreateSocketFunction(int connectTimeout);

        /// <summary>
        /// Chosen in the constructor from the key type, and used both for new wrappers and for
        /// replacements.
        /// </summary>
        private readonly CreateSocketFunction CreateSocketInternal;

        private ObrotroPooledSocket CreateSocket(int connectTimeout)
        {
            return new ObrotroPooledSocket(this, CreateSocketInternal(connectTimeout), key);
        }

        private static readonly Tracer Tracer = WingTraceHelper.SocketPoolTracer;

        private readonly SocketKey key;

        private readonly TimeSpan socketInUseTimeout = TimeSpan.FromMinutes(30);

        private readonly ReaderWriterLockSlim poolLock = new ReaderWriterLockSlim();


        /// <summary>
        /// Under the paths shown, a wrapper is in at most one of socketsInUse and socketsAvailable
        /// at a time.
        /// </summary>
        private readonly Dictionary<ObrotroPooledSocket, DateTime> socketsInUse = new Dictionary<ObrotroPooledSocket, DateTime>();
        private readonly HashSet<ObrotroPooledSocket> socketsAvailable = new HashSet<ObrotroPooledSocket>();

        private readonly int poolNum;
        private static int poolCount;

        /// <summary>
        /// Target idle share. With MARGIN added, the pool shrinks above 0.40 and grows below 0.30.
        /// </summary>
        private const double SOCKETS_READY_RATIO = 0.35;
        private const double MARGIN = 0.05;

        /// <summary>
        /// Counters for the shrink throttle and the expiry scan, updated only in AdjustPoolSize.
        /// </summary>
        private int lastShrink;
        private int lastExpiry;

    }
}
