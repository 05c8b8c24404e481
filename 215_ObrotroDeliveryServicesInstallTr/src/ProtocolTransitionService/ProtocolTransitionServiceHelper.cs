/*
 * Detects a broken protocol transition service and redeploys it. CheckForAndRepairBrokenService
 * takes the instance list given to the constructor and creates a MethodProxy. Through its
 * MarshalledProxy, it validates each instance's config file with ConfigFileValidator inside a
 * separate AppDomain. On the first failure it runs a PowerShell retract script and then a deploy
 * script in that same domain. Cross-domain calls report failure as a returned string, with null
 * meaning success, and the caller turns any such string into an exception. Disposing the
 * MethodProxy unloads the domain and everything loaded into it.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks.ProtocolTransitionService
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;
    using System.Reflection;
    using Obrotro.Cxmi.PowerShell;
    using Obrotro.DeliveryServices.Install.Trolley.Tasks.WebReceiverCustomFiles;

    public class ProtocolTransitionServiceHelper
    {
        /// <summary>
        /// Either tracer may be null; TraceInfo and TraceError then drop the message.
        /// </summary>
        private readonly Action<string> _traceInfo;
        private readonly Action<string> _traceError;

        private IList<ProtocolTransitionServiceInstance> ServiceInstances { get; set; }

        private void TraceInfo(string s)
        {
            if (_traceInfo != null)
                _traceInfo(s);
        }

        private void TraceError(string s)
        {
            if (_traceError != null)
                _traceError(s);
        }

        public ProtocolTransitionServiceHelper(IList<ProtocolTransitionServiceInstance> serviceInstances, Action<String> traceInfo, Action<String> traceError)
        {
            _traceInfo = traceInfo;
            _traceError = traceError;
            // A null list becomes an empty one, so CheckForAndRepairBrokenService returns early
            // instead of failing on Count.
            ServiceInstances = serviceInstances ?? new List<ProtocolTransitionServiceInstance>();
        }

        /// <summary>
        /// Removes the existing service. It loads the cmdlet snap-in and finds feature instances
        /// whose ClassType equals the class id here. This is the same id FrameworkXmlReader selects
        /// on, in upper case, and PowerShell's -eq compares case-insensitively. If any instance
        /// exists, the script stops the service and removes the instance with its children without
        /// prompting.
        /// </summary>
        private static readonly string RetractServiceScriptBlock =
                    "Add-PSSnapin Obrotro.DeliveryServices.Framework.Commands\r\n" +
                    "function Remove-DSProtocolTransitionService()\r\n" +
                    "{\r\n" +
                        "$ProtocolTransitionServiceClassId = \"D2AC8C84-AC1E-4C45-9CBA-BD0A71E4DCB9\"\r\n" +
                        "$ProtocolTransitionServiceName = \"ObrotroStoreFrontProtocolTransition\"\r\n" +
                        "$controller = Get-DSFrameworkController\r\n" +
                        "$serviceInstance = $controller.FeatureInstances | where { $_.ClassType -eq $ProtocolTransitionServiceClassId }\r\n" +
                        "if ($serviceInstance)\r\n" +
                        "{\r\n" +
                            "    Stop-DSService -Name $ProtocolTransitionServiceName -Confirm:$false\r\n" +
                            "    Remove-DSFeatureInstance -FeatureInstance $serviceInstance -RemoveChildren -Confirm:$false\r\n" +
                        "}\r\n" +
                    "}\r\n" +
                    "Remove-DSProtocolTransitionService";

        /// <summary>
        /// Redeploys by dot-sourcing ImportModules.ps1 from the install folder under Program Files,
        /// so its commands are in scope, and then calling Install-DSProtocolTransitionService.
        /// </summary>
        private static readonly string DeployServiceScriptBlock =
                    ". \"$Env:PROGRAMFILES\\Obrotro\\Receiver StoreFront\\Scripts\\ImportModules.ps1\"\r\n" +
                    "Install-DSProtocolTransitionService";

        public void CheckForAndRepairBrokenService()
        {
            TraceInfo("CheckForAndRepairBrokenService starts");
            try
            {
                TraceInfo(String.Format("CheckForAndRepairBrokenService there are {0} PTS service instances.", ServiceInstances.Count));

                // Nothing to check, so no AppDomain is created.
                if (ServiceInstances.Count == 0)
                {
                    TraceInfo("CheckForAndRepairBrokenService there are no PTS service instances.");
                    return;
                }

                // More than one instance is reported as an error but processing continues, and
                // every instance's config is still checked below.
                if (ServiceInstances.Count > 1)
                {
                    TraceError("CheckForAndRepairBrokenService there are too many PTS service instances.. There should be 0 or 1.");
                }

                // All validation and script work happens through proxy.Proxy in the child domain;
                // the using block unloads that domain even when an exception is thrown.
                using (var proxy = new MethodProxy("ProtocolTransitionServiceHelper"))
                {
                    if (IsConfigurationBroken(proxy.Proxy))
                    {
                        TraceInfo("CheckForAndRepairBrokenService detected broken service. Redeploying");
                        TraceInfo("Retracting service.");
                        // Retract runs before deploy so that the old instance is stopped and
                        // removed first; a retract failure throws here, and deploy is then not
                        // attempted.
                        var retractError = proxy.Proxy.RetractService();
                        if (retractError != null)
                        {
                            throw new Exception(retractError);
                        }
                        TraceInfo("Deploying new service.");
                        var deployError = proxy.Proxy.DeployService();
                        if (deployError != null)
                        {
                            throw new Exception(deployError);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceError("CheckForAndRepairBrokenService caught exception:" + ex);
                // The exception is logged and rethrown unchanged, so callers still see the
                // failure; the finally trace runs in both cases.
                throw;
            }
            finally
            {
                TraceInfo("CheckForAndRepairBrokenService ends");
            }
        }

        /// <summary>
        /// Stops at the first instance whose config fails. With instances A (valid) and B
        /// (invalid), it validates A, then B, logs B's location and returns true.
        /// </summary>
        private bool IsConfigurationBroken(MarshalledProxy proxy)
        {
            foreach (var serviceInstance in ServiceInstances)
            {
                if (!proxy.DoesConfigFileValidate(serviceInstance.ConfigLocation))
                {
                    TraceInfo(String.Format("IsConfigurationBroken: Non validating config file found: {0}", serviceInstance.ConfigLocation));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Created inside the child domain by MethodProxy. As a MarshalByRefObject it is reached by
        /// reference, so its methods and the static helpers they call run in that domain, and only
        /// bools and strings cross back.
        /// </summary>
        public class MarshalledProxy : MarshalByRefObject
        {
            public bool DoesConfigFileValidate(string configLocation)
            {
                return DoesConfigFileValidateInternal(configLocation);
            }

            public string RetractService()
            {
                return RetractServiceInternal();
            }

            public string DeployService()
            {
                return DeployServiceInternal();
            }
        }

        /// <summary>
        /// Construction and Validate throw on a missing file, an empty path, a missing section
        /// group or a section that fails to load; any such exception maps to false.
        /// </summary>
        private static bool DoesConfigFileValidateInternal(string configLocation)
        {
            try
            {
                var validator = new ConfigFileValidator(configLocation);
                validator.Validate();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string RetractServiceInternal()
        {
            string retractServiceError = RunPowerShellScriptBlockInternal(RetractServiceScriptBlock);
            if (retractServiceError != null)
            {
                return "RetractServiceInternal error: " + retractServiceError;
            }
            return null;
        }

        private static string DeployServiceInternal()
        {
            string deployServiceError = RunPowerShellScriptBlockInternal(DeployServiceScriptBlock);
            if (deployServiceError != null)
            {
                return "DeployServiceInternal error: " + deployServiceError;
            }

            return null;
        }

        /// <summary>
        /// Does not throw. A non-null result from either RunPowershellScript call, or any caught
        /// exception, comes back as text, and null means the script ran without a reported error.
        /// </summary>
        private static string RunPowerShellScriptBlockInternal(string script)
        {
            try
            {
                ICxmiPowerShell powerShell = new CxmiPowerShell();
                // The execution policy is set before the script runs; if that fails, the script is
                // not run.
                string executionPolicyError = RunPowershellScript.SetExecutionPolicy(powerShell);
                if (executionPolicyError != null)
                {
                    return "PowerShell SetExecutionPolicy failed: " + executionPolicyError;
                }
                var scriptBlock = ScriptBlock.Create(script);
                // The script text is wrapped in a ScriptBlock and run through Invoke-Command,
                // passed as its ScriptBlock parameter.
                executionPolicyError = RunPowershellScript.ExecutePsCommand(powerShell.Command("Invoke-Command").With("ScriptBlock", scriptBlock));
                if (executionPolicyError != null)
                {
                    return "PowerShell script failed: " + executionPolicyError;
                }

                return null;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return "RunPowerShellScriptBlockInternal caught exception: " + ex;
            }
        }

        /// <summary>
        /// Owns a child AppDomain and the MarshalledProxy created in it. Create it, call through
        /// Proxy, then Dispose it to unload the domain.
        /// </summary>
        internal class MethodProxy : IDisposable
        {
            public MethodProxy([System.ComponentModel.Localizable(false)] string appDomainName)
            {
                AppDomain appDomain;
                var executingAssembly = Assembly.GetExecutingAssembly();
                string location = executingAssembly.Location;
                // For an assembly loaded from disk outside the GAC, the new domain's base
                // directory is set to this assembly's folder, so the domain can load it and the
                // dependencies beside it. The domain gets no configuration file and a copy of the
                // current domain's evidence. Otherwise a default domain is created.
                if (!executingAssembly.GlobalAssemblyCache && !String.IsNullOrEmpty(location))
                {
                    var setup = new AppDomainSetup
                    {
                        ApplicationBase = new FileInfo(location).DirectoryName,
                        ConfigurationFile = String.Empty
                    };
                    var evidence = new System.Security.Policy.Evidence(AppDomain.CurrentDomain.Evidence);
                    appDomain = AppDomain.CreateDomain(appDomainName, evidence, setup);
                }
                else
                {
                    appDomain = AppDomain.CreateDomain(appDomainName);
                }
                appDomain.UnhandledException += AppDomainUnhandledException;
                // The resolve handler only logs and returns null, so an assembly the domain cannot
                // find still fails to load.
                appDomain.AssemblyResolve += AppDomainOnAssemblyResolve;
                ApplicationDomain = appDomain;
                // Instantiates MarshalledProxy inside the new domain by assembly and type name and
                // returns a proxy that forwards calls into it.
                Proxy = (MarshalledProxy) appDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(MarshalledProxy).FullName);
            }

            private static Assembly AppDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
            {
                Trace.WriteLine(string.Format("[AppDomainOnAssemblyResolve] Unable to resolve assembly: {0}", args.Name));
                return null;
            }

            private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
            {
                Trace.WriteLine("An app domain threw an exception: " + e);
            }

            private AppDomain ApplicationDomain { get; set; }

            public MarshalledProxy Proxy { get; set; }

            /// <summary>
            /// Unloads at most once: a second call finds ApplicationDomain null and does nothing.
            /// </summary>
            public void Dispose()
            {
                if (ApplicationDomain != null)
                {
                    AppDomain.Unload(ApplicationDomain);
                    ApplicationDomain = null;
                }
            }
        }
    }
}
