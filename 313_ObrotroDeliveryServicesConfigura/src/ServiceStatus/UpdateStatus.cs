/*
 * Defines the status values that report replication phases and outcomes, plus an IAsyncResult for
 * the asynchronous configuration update. GetUpdateConfigurationAsyncResult pairs a caller's
 * callback and state with an unsignalled manual-reset event. The code doing the update sets
 * UpdateStatusResult, ServerEndPoint or UpdateException and then calls OnCompleted, which signals
 * the event and invokes the callback. IsCompleted and AsyncWaitHandle both read that event, so
 * they report completion only after OnCompleted.
 */
using System;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so Unknown is the default of an
    /// unset field and inserting a member shifts every later number.
    /// </summary>
    public enum UpdateStatus
    {
        Unknown,
        UpdatingCluster,
        InProgress,
        Errored,
        Idle,
        Complete,
        ClusterCompleted,
        FrameworkTenants,
        Features,
        FeatureInstances,
        Configuration,
        Certificates,
        FrameworkProperties,
        InstanceFiles,
        AdhocFolderFiles,
        RestartServices,
        RemoveFromCluster,
        UpToDateAtRemote,
        Faulted,

        // The phases of receiving a server group's configuration, which the first-time configuration's join waits on.
        NotRequired,
        Queued,
        AttemptingExternalTrustAccount,
        AttemptingCurrentProcessAccount,
        ApplyingFarmConfiguration,
        ImportingFarmConfiguration,
        ApplyingServerConfiguration,
        ImportingServerConfiguration,

        // A state from which the replication service (288) lets an update start.
        Notified
    }

    public class GetUpdateConfigurationAsyncResult : IAsyncResult, IDisposable
    {
        private AsyncCallback asyncCallback;

        private object state;
        private System.Threading.ManualResetEvent manualResetEvent;

        public GetUpdateConfigurationAsyncResult(AsyncCallback callback, object state)
        {
            this.asyncCallback = callback;
            this.state = state;
            this.manualResetEvent = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Signals the event before running the callback, so a callback that checks IsCompleted or
        /// waits on AsyncWaitHandle sees completion. Results must be set beforehand, because the
        /// callback may read them at once.
        /// </summary>
        public virtual void OnCompleted()
        {
            this.manualResetEvent.Set();
            if (this.asyncCallback != null)
            {
                this.asyncCallback(this);
            }
        }

        public bool Success
        {
            get
            {
                // True whenever UpdateException is null, whatever UpdateStatusResult holds.
                return UpdateException == null;
            }
        }

        public UpdateStatus UpdateStatusResult
        {
            get;
            set;
        }

        public string ServerEndPoint
        {
            get;
            set;
        }

        public Exception UpdateException
        {
            get;
            set;
        } 
        
        #region IAsyncResult
        public object AsyncState
        {
            get
            {
                return this.state;
            }
        }

        public System.Threading.WaitHandle AsyncWaitHandle
        {
            get
            {
                return this.manualResetEvent;
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                // Returns false in every case, even if OnCompleted ran before the begin call
                // returned.
                return false;
            }
        }

        public bool IsCompleted
        {
            get
            {
                // A zero timeout polls the event without blocking. After Dispose the event is
                // null, so this throws NullReferenceException.
                return this.manualResetEvent.WaitOne(0, false);
            }
        }

        /// <summary>
        /// A second call finds the event null and only clears the fields again. OnCompleted after
        /// Dispose throws, since the event is gone.
        /// </summary>
        public void Dispose()
        {
            if (manualResetEvent != null)
            {
                manualResetEvent.Close();
                manualResetEvent = null;
            }

            state = null;
            asyncCallback = null;
        }

        #endregion
    }
}
