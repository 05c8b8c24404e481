/*
 * Builds a JSON usage report of the Explicit JSON authentication service for every authentication
 * service on every site. ProcessRecord gathers the services site by site and turns each into a
 * small record. The record holds success and failure counts read from performance counters, the
 * seconds since a first-use timestamp counter, and whether the JSON service is enabled. The
 * records are then serialized under a single JSONExplicitAuthCEIP key and the string is written
 * out. All uptimes are measured against one instant captured when the cmdlet object is created.
 * Any exception is logged and reported as a non-terminating error, and then no JSON is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;
using System.Web.Script.Serialization;

namespace Obrotro.StoreFront.Authentication.Explicit.Cmdlets
{
    [CmdletDescription("Get the usage of the Explicit Json services",
        "Get the usage of the Explicit Json services for the Customer Experience program")]
    [CmdletExample(ExampleName = "Get usage of the Explicit Json services",
        ExampleCommand = @"$jsonResultString = Get-STFExplictJsonAuthCEIP",
        ExampleRemarks = "The response string is an object represented as a JSON format string",
        ExampleOutput = @"{""JSONExplicitAuthCEIP"":[{""SuccessCount"":182,""FailureCount"":0,""AuthServiceUptime"":3671,""Enabled"":true},{""SuccessCount"":0,""FailureCount"":0,""AuthServiceUptime"":0,""Enabled"":true}]}")]
    [Cmdlet(VerbsCommon.Get, "STFExplictJsonAuthCEIP", SupportsShouldProcess = false,
            ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(string))]
    public class GetExplictJsonAuthCEIP : SDKCmdletBase
    {
        /// <summary>
        /// Taken once, in the constructor, so that the uptime of every service is measured from the
        /// same reference time even if reading the counters takes a while.
        /// </summary>
        private readonly DateTime utcDateTime;
        private const string Noun = "ExplictJsonAuthCEIP";
        public const string ExplictJsonCategory = "Obrotro Explict Json";
        public const string SuccessCounterName = "Authenticate Success";
        public const string FailureCounterName = "Authenticate Failure";
        public const string TimestampCounterName = "First Use TimeStamp";
        /// <summary>
        /// The shape of one array entry in the JSON. JavaScriptSerializer writes these public
        /// fields under their own names, so renaming a field changes the output keys.
        /// </summary>
        private class AuthStoreCEIP
        {
            public long SuccessCount;
            public long FailureCount;
            public long AuthServiceUptime;
            public bool Enabled;
        }

        public GetExplictJsonAuthCEIP()
        {
            utcDateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Supplies the ExplicitJson feature toggle name to the base class for this cmdlet.
        /// </summary>
        protected override string CmdletToggleName
        {
            get { return ExplicitJsonConstants.FeatureToggleName; }
        }

        protected override void ProcessRecord()
        {
            try
            {
                var sites = FrameworkManagement.GetSites();
                var authServices = new List<AuthenticationService>();
                foreach (Site site in sites)
                {
                    var authFactory = new AuthenticationServiceFactory(site.SiteId) { VirtualPath = null };
                    var siteAuthServices = FrameworkManagement.GetRootConfigBasedFeatures(authFactory).Select(c => c as AuthenticationService);
                    authServices.AddRange(siteAuthServices);
                }
                // Holds one AuthStoreCEIP per collected service, in site order and then in the
                // order the factory returned them.
                var ceipAuthStore = new List<Object>();
                foreach (AuthenticationService authStore in authServices)
                {
                    ceipAuthStore.Add(GetCEIPDataForAuthStore(authStore));
                }
                // Wrapping the array in a dictionary yields the object form
                // {"JSONExplicitAuthCEIP":[...]} shown in the example output.
                var ceipData = new Dictionary<string, Object>()
                               {
                                   {"JSONExplicitAuthCEIP", ceipAuthStore.ToArray()}
                               };
                var serializer = new JavaScriptSerializer();
                var jsonString = serializer.Serialize(ceipData);
                WriteObject(jsonString);
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.ExplicitAuthentication, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        private AuthStoreCEIP GetCEIPDataForAuthStore(AuthenticationService authStore)
        {
            // Counter instances are named by the site id and virtual path joined with a space,
            // then passed through MakeSafeInstanceName, so each service reads its own three
            // counters.
            var instanceName =
                CounterInstanceBase.MakeSafeInstanceName(
                    String.Concat(authStore.SiteId, " ", authStore.VirtualPath));
            var successCounter =
                new Int64ItemsCounter(ExplictJsonCategory, SuccessCounterName, instanceName);
            var failureCounter =
                new Int64ItemsCounter(ExplictJsonCategory, FailureCounterName, instanceName);
            var timestampCounter =
                new Int64ItemsCounter(ExplictJsonCategory, TimestampCounterName, instanceName);
            AuthenticationSettings allSettings = authStore.AuthenticationSettings;
            // The settings must hold an ExplicitBL under the key explicitBL. Otherwise the cast or
            // the JsonServiceEnabled read below throws, and the exception aborts the whole report
            // through the catch in ProcessRecord.
            var explicitBL = (ExplicitBL)allSettings["explicitBL"];
            var firstUseTimeStamp = timestampCounter.GetValue();
            double upTime = 0;
            // A timestamp of zero or less means no first use was recorded, so uptime stays 0, as
            // in the second entry of the example output.
            if (firstUseTimeStamp > 0)
            {
                // The counter value is used as a tick count. For example, a first use 3671.6
                // seconds before utcDateTime gives 3671.6 here, which the long cast below
                // truncates to 3671.
                upTime = (utcDateTime - new DateTime(firstUseTimeStamp)).TotalSeconds;
            }
            var ceipAuthStore = new AuthStoreCEIP
                                {
                                    SuccessCount = successCounter.GetValue(),
                                    FailureCount = failureCounter.GetValue(),
                                    AuthServiceUptime = (long)upTime,
                                    Enabled = explicitBL.JsonServiceEnabled
                                };
            return ceipAuthStore;
        }
    }
}
