using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.SmartChecks.Core
{
    /// <summary>
    /// Each check gets its own trace source, and Run turns its outcome and any exception into a
    /// CheckStatus.
    /// </summary>
    public abstract class CheckBase : TraceSourceProvider
    {
        /// <summary>
        /// All the variables are declared as protected and failure messages are moved to base class to increase maintainability
        /// </summary>
        protected abstract Guid CheckId { get; }
        protected abstract Version CheckVersion { get; }
        protected abstract string CheckName { get; }

        /// <summary>
        /// Main function of a check.
        /// If null, the check was not run as the criterion (OS compatibility, Machine Role, CVAD product) was not met 
        /// If false, the check was run but failed the criterion and will emit the failure messages
        /// If true, the check was run and passed the criterion
        /// </summary>
        /// <returns></returns>
        protected abstract bool? DoWork();

        /// <summary>
        /// Should only ever be called by ExecuteChecks function
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "This is the core error handling for Elite Checks.")]
        public CheckStatus Run()
        {
            // Traced before work starts, so a check that hangs or throws can still be found in the
            // log.
            Logger.TraceInformation("Started check - Name:{0};GUID:{1};Version:{2};Class:{3}", CheckName, CheckId, 
                                     CheckVersion, this.GetType());

            CheckStatus checkStatus = new CheckStatus(CheckName, CheckId, CheckVersion);
            try
            {
                // Errors and Data are read after DoWork, so a check sets them during DoWork for
                // them to be reported.
                checkStatus.Result = DoWork();
                checkStatus.Errors = Errors;
                checkStatus.Data = Data;
            }
            catch (Exception ex)
            {
                // An exception leaves Result null and Data unset, so a crashed check reads like
                // one that was not run; only Errors tells them apart.
                Logger.TraceException(ex);
                List<string> eMessages;
                eMessages = new List<string>();
                if (Errors != null)
                {
                    // Errors the check recorded before throwing are kept, with the exception
                    // message added last.
                    eMessages.AddRange(Errors);
                }
                eMessages.Add(ex.Message);
                checkStatus.Errors = eMessages;
            }
            // A null result is logged as "undefined", meaning not run or crashed.
            Logger.TraceInformation("Completed check - result:{0}", checkStatus.Result.HasValue ? checkStatus.Result.ToString() : "undefined");
            return checkStatus;
        }
        #region Check Status Information

        protected IEnumerable<string> Errors { get; set; }

        protected object Data { get; set; }

        #endregion
    }
}
