using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// A simple queue that is processed on a dedicated worker thread.
    /// When actions are queued the worker thread automatically starts running, and stops after all queued actions have been completed.
    /// </summary>
    public sealed class ThreadPoolWorkQueue : System.IDisposable
    {
        readonly Queue<System.Action> _queuedActions = new Queue<System.Action>();
        readonly object _lock = new object();
        volatile bool _workerRunning;
        ManualResetEvent _isEmpty = new ManualResetEvent(true);
        bool _draining;

        /// <summary>
        /// Adds an action to the queue
        /// </summary>
        /// <param name="action">Action to add</param>
        /// <exception cref="System.ArgumentNullException">Thrown if action is null</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown if the queue has been disposed or is being drained</exception>
        public void QueueAction(System.Action action)
        {
            if (action == null) { throw new System.ArgumentNullException("action"); }
            lock (_lock)
            {
                if (IsDisposed) { throw new System.ObjectDisposedException("Queue actions when disposed"); }
                if (_draining) { throw new System.ObjectDisposedException("Actions cannot be queued on a ThreadPoolWorkQueue that is draining"); }
                _queuedActions.Enqueue(action);
                // Reset inside the lock so a Drain that starts after this call waits for this
                // action too.
                _isEmpty.Reset();
                if (!_workerRunning)
                {
                    _workerRunning = true;
                    // A new Thread is a foreground thread by default, so pending actions keep the
                    // process alive until the queue empties.
                    new Thread(Worker).Start();
                }
            }
        }

        // due to an exception or other circumstance, a worker thread might be aborted while still allocated.  Don't hang on this.

        void Worker()
        {
            Debug.WriteLine("ThreadPoolWorkQueue worker thread started");
            bool holding = false;
            try
            {
                Monitor.Enter(_lock);
                holding = true;  // This here is a switch.  Its handled correctly below.
                    
                while (_queuedActions.Count > 0)
                {
                    var action = _queuedActions.Dequeue();
                    // The lock is released while the action runs so other threads can queue, drain
                    // or dispose meanwhile.
                    Monitor.Exit(_lock);
                    holding = false;
                    try
                    {
                        action();
                    }
                    catch (System.Exception ex)
                    {
                        // A handler returning true absorbs the exception and the loop moves on to
                        // the next action. Otherwise the exception leaves the worker, and any
                        // actions still queued wait for the next QueueAction to start a new
                        // worker.
                        if (ExceptionHandler == null || !ExceptionHandler(ex))
                        {
                            // propogate this exception unless its explicitly handled.
                            throw;
                        }
                    }
                    Monitor.Enter(_lock);
                    holding = true;
                }
            }
            finally
            {
                // On a normal exit the lock is still held here, so a QueueAction either enqueued
                // before the last Count check or sees this false and starts a new worker.
                this._workerRunning = false;
                // Read once into a local because Dispose can set the field to null.
                var isEmpty = _isEmpty;
                if (isEmpty != null) isEmpty.Set();
                if (holding == true)
                    Monitor.Exit(_lock);
            }
            Debug.WriteLine("ThreadPoolWorkQueue worker thread terminating");
        }

        /// <summary>
        /// Called when the work handler throws an exception.
        /// This allows subsequent work to be processed even after an exception has been thrown.
        /// </summary>
        public System.Func<System.Exception, bool> ExceptionHandler { get; set; }

        /// <summary>
        /// Terminates work queue processing and waits for all queued actions to complete.
        /// Does not Dispose the work queue.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown if the queue is already draining</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown if this queue has been disposed</exception>
        public void Drain()
        {
            lock (_lock)
            {
                if (_draining) { throw new System.InvalidOperationException("Already draining"); }
                if (IsDisposed) { throw new System.ObjectDisposedException("Cannot drain when disposed"); }
                _draining = true;
            }
            // Waited on outside the lock, since the worker must take the lock to finish. The event
            // starts signalled, so with nothing queued this returns at once.
            _isEmpty.WaitOne();
            lock (_lock)
            {
                _draining = false;
            }
        }

        /// <summary>
        /// Unblocks any thread waiting for the work queue to empty and prevents any new queued actions running.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                if (IsDisposed) { return; }
                // From here QueueAction and Drain throw ObjectDisposedException.
                IsDisposed = true;
                _isEmpty.Set();  // so anyone waiting on this stops
                _isEmpty.Close();
                _isEmpty = null; // allows it to be collected.
            }
        }

        public bool IsDisposed { get; private set; }
    }
}
