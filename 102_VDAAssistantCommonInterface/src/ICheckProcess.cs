using System.Collections.Generic;

namespace VDAAssistant.CommonInterface
{
    /// <summary>
    /// Drives a whole check run and exposes counters and flags that callers poll while it runs.
    /// </summary>
    public interface ICheckProcess
    {
        /// <summary>
        /// The success, failure and finished counts are meant to be read against this total for
        /// progress.
        /// </summary>
        int TotalCheckSteps { get; set; }

        int SuccessCheckStepsCount { get; set; }

        int FailureCheckStepsCount { get; set; }

        int FinishCheckStepsCount { get; set; }

        /// <summary>
        /// Several properties are read and written from different threads; PropertyLock is the
        /// shared object for guarding them.
        /// </summary>
        ICheckStep CurrentCheckStep { get; set; }

        IList<ICheckStep> VDARegistrationCheckSteps { get; set; }

        IList<ICheckStep> SessionLaunchCheckSteps { get; set; }

        IList<ICheckStep> TimezoneRedirectionCheckSteps { get; set; }

        IList<ICheckStep> PVSCheckSteps { get; set; }

        IList<ICheckStep> UpmConfigCheckSteps { get; set; }

        IList<ICheckStep> AllCheckSteps { get; set; }

        /// <summary>
        /// Steps move here as they complete, separate from the per-type lists.
        /// </summary>
        IList<ICheckStep> FinishedCheckSteps { get; set; }

        /// <summary>
        /// Set true to skip the checkstep.
        /// </summary>
        bool SkipFlag { get; set; }

        /// <summary>
        /// Set true to cancel the checkstep.
        /// </summary>
        bool CancelFlag { get; set; }

        /// <summary>
        /// Check process completed.
        /// </summary>
        bool IsFinished { get; set; }

        /// <summary>
        /// Tracked apart from IsFinished so the profile settings check can report completion on its
        /// own.
        /// </summary>
        bool IsUPMFinished { get; set; }

        /// <summary>
        /// The remote check error.
        /// </summary>
        bool RemoteErrorFlag { get; set; }

        /// <summary>
        /// The remote check is cancelled.
        /// </summary>
        bool RemoteCancelFlag { get; set; }

        CheckStatus Result { get; set; }

        string Message { get; set; }

        /// <summary>
        /// Message appears on the process bar.
        /// </summary>
        string CurrentProgressBarMessage { get; set; }

        string ExceptionMessage { get; set; }

        /// <summary>
        /// Callers must lock on this same instance, so replacing it mid-run splits the locking.
        /// </summary>
        object PropertyLock { get; set; }

        /// <summary>
        /// StartCheck, StartRemoteCheck and StartCheckByCommand are alternative entry points for
        /// local, remote and command-line runs.
        /// </summary>
        void StartCheck();

        void StartRemoteCheck();

        void StartCheckByCommand();
    }
}
