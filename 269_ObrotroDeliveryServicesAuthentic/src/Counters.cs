/*
 * Defines Windows performance counters for an authentication service and the installer that
 * registers them. Two stopwatch-style counters time authenticate and change-password calls in one
 * single-instance category. A multi-instance category holds success, failure and first-use
 * timestamp counters for each web application. The installer builds both categories from each
 * class's static CreateCounterCreationData, so installed names match the names used at runtime. A
 * per-application counter object records one outcome at most: callers mark success, then
 * RecordResultAndDispose or Dispose increments either the success or the failure counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.PerformanceCounters
{
    public class AuthenticateCounter : AverageRateTotalCounterStopWatch
    {
        public const string AuthenticationCounterName = "Authenticate";

        public AuthenticateCounter() : base(Constants.Category, AuthenticationCounterName, true)
        {
        }

        /// <summary>
        /// Gives the installer the counter definitions under the same name the constructor uses, so
        /// the installed counter exists when this class opens it.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(AuthenticationCounterName);
        }
    }

    public class ChangePasswordCounter : AverageRateTotalCounterStopWatch
    {
        public const string ChangePasswordCounterName = "Change Password";

        public ChangePasswordCounter() : base(Constants.Category, ChangePasswordCounterName, true)
        {
        }

        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(ChangePasswordCounterName);
        }
    }

    [RunInstaller(true)]
    public class CountersInstaller : System.Configuration.Install.Installer
    {
        public CountersInstaller()
        {
            // Both stopwatch counters share one category that has no instances.
            var singleCounterInstaller = new PerformanceCounterInstaller
                                             {
                                                 CategoryName = Constants.Category,
                                                 CategoryHelp = Constants.Category,
                                                 CategoryType = PerformanceCounterCategoryType.SingleInstance
                                             };

            singleCounterInstaller.Counters.AddRange(AuthenticateCounter.CreateCounterCreationData());
            singleCounterInstaller.Counters.AddRange(ChangePasswordCounter.CreateCounterCreationData());

            Installers.Add(singleCounterInstaller);

            // Kept as a separate multi-instance category because its counters are keyed by site
            // and virtual path rather than shared process-wide.
            var multiCounterInstaller = new PerformanceCounterInstaller
            {
                CategoryName = ExplicitJsonCounter.ExplictJsonCategory,
                CategoryHelp = ExplicitJsonCounter.ExplictJsonCategory,
                CategoryType = PerformanceCounterCategoryType.MultiInstance
            };
            multiCounterInstaller.Counters.AddRange(ExplicitJsonCounter.CreateCounterCreationData());

            Installers.Add(multiCounterInstaller);
        }
    }

    public class ExplicitJsonCounter : CounterInstanceBase
    {
        public const string ExplictJsonCategory = "Obrotro Explict Json";
        public const string SuccessCounterName = "Authenticate Success";
        public const string FailureCounterName = "Authenticate Failure";
        public const string TimestampCounterName = "First Use TimeStamp";

        /// <summary>
        /// Defaults to false, so an object never marked successful is counted as a failure.
        /// </summary>
        private bool Success;

        protected Int64ItemsCounter SuccessCounter { get; private set; }
        protected Int64ItemsCounter FailureCounter { get; private set; }

        /// <summary>
        /// The instance name joins both arguments with a space, e.g. siteId "1" and virtualPath
        /// "/auth" give instance "1 /auth".
        /// </summary>
        public ExplicitJsonCounter(string siteId, string virtualPath) : base(ExplictJsonCategory, ExplictJsonCategory, GetWebAppIdentifier(siteId, virtualPath))
        {
            this.UpdateTimeStampIfNecessary();

            this.SuccessCounter = new Int64ItemsCounter(this.CategoryName, SuccessCounterName, this.InstanceName);
            this.FailureCounter = new Int64ItemsCounter(this.CategoryName, FailureCounterName, this.InstanceName);
        }

        private void UpdateTimeStampIfNecessary()
        {
            using (var pc = new Int64ItemsCounter(this.CategoryName, TimestampCounterName, this.InstanceName))
            {
                // A zero reading means no timestamp has been stored for this instance yet, so only
                // the first construction writes the current UTC time in ticks; later constructions
                // leave it unchanged.
                if (pc.GetValue() == 0)
                {
                    pc.SetValue(SystemTime.Now.ToUniversalTime().Ticks);
                }
            }
        }

        private static string GetWebAppIdentifier(string siteId, string virtualPath)
        {
            // Null and empty inputs both throw, since either would yield an ambiguous instance
            // name.
            if (string.IsNullOrEmpty(siteId)) throw new ArgumentOutOfRangeException("siteId");
            if (string.IsNullOrEmpty(virtualPath)) throw new ArgumentOutOfRangeException("virtualPath");
            return siteId + " " + virtualPath;
        }

        public void MarkOperationSuccess()
        {
            Success = true;
        }

        public void RecordResultAndDispose()
        {
            // Each counter is nulled after disposal, so a second call (for example, Dispose after
            // an explicit call) neither increments nor disposes again.
            if (SuccessCounter != null)
            {
                if (Success)
                {
                    SuccessCounter.Increment();
                }
                SuccessCounter.Dispose();
                SuccessCounter = null;
            }
            if (FailureCounter != null)
            {
                // Success and failure are mutually exclusive, so exactly one of the two counters
                // is incremented on the first call.
                if (!Success)
                {
                    FailureCounter.Increment();
                }
                FailureCounter.Dispose();
                FailureCounter = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Recording happens only on the disposing path and only once; the finalizer path
            // leaves the counters alone.
            if (!disposed && disposing)
            {
                RecordResultAndDispose();
            }
            base.Dispose(disposing);
        }

        public static CounterCreationData[] CreateCounterCreationData()
        {
            var data = new List<CounterCreationData>();
            // Must list every counter name the constructor and UpdateTimeStampIfNecessary open,
            // including the timestamp counter, or those counters would be missing from the
            // installed category.
            data.AddRange(Int64ItemsCounter.CreateCounterCreationData(SuccessCounterName));
            data.AddRange(Int64ItemsCounter.CreateCounterCreationData(FailureCounterName));

            data.AddRange(Int64ItemsCounter.CreateCounterCreationData(TimestampCounterName));
            return data.ToArray();
        }
    }

    public static class Constants
    {
        public const string Category = "Obrotro Explicit Core";
    }
}
