/*
 * Builds one cached PowerShell runspace that every instance shares, loads the registered snapins
 * and modules into it, and returns command runners bound to the factory. Before the runspace is
 * prepared, usability checks run the first registered module's path through
 * Get-AuthenticodeSignature, a trusted-publisher lookup and an execution-policy test, and store
 * the results in static flags. Each check opens a temporary runspace and disposes it when done, so
 * preparation creates the runspace again before setting the process-scope policy. Registering a
 * new module or snapin drops the cached runspace, so the next Create or Runspace access rebuilds
 * it with the full set. All of this runs under one static lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Management.Automation.Runspaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Support;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.Exceptions;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Properties;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner
{
    public class CommandRunnerFactory : ICommandRunnerFactory, IDisposable
    {
        /// <summary>
        /// Static lock shared by all instances that guards the static runspace and flags. C# locks
        /// are reentrant, so Create can reach CheckPowerShellUsability and the check methods while
        /// already holding it.
        /// </summary>
        internal static readonly object LockObject = new object();

        /// <summary>
        /// Run once inside a fresh runspace when the current policy is not usable but the policy
        /// key allows changes. It raises Undefined, Restricted and AllSigned to RemoteSigned for
        /// this process only, and leaves the three more permissive policies unchanged.
        /// </summary>
        private const string ExecutionPolicyCommand = "switch (Get-ExecutionPolicy) {" +
                                                      "  'Undefined'    {Set-ExecutionPolicy -ExecutionPolicy 'RemoteSigned' -Scope Process -Force}" +
                                                      "  'Restricted'   {Set-ExecutionPolicy -ExecutionPolicy 'RemoteSigned' -Scope Process -Force}" +
                                                      "  'AllSigned'    {Set-ExecutionPolicy -ExecutionPolicy 'RemoteSigned' -Scope Process -Force}" +
                                                      "  'RemoteSigned' {break}" +
                                                      "  'Bypass'       {break}" +
                                                      "  'Unrestricted' {break}" +
                                                      "}";

        /// <summary>
        /// String.Format template: {0} is the escaped script path, and the doubled braces become
        /// literal PowerShell braces. It yields $true only for a Valid signature whose signer
        /// thumbprint is present in the TrustedPublisher store of either the machine or the current
        /// user.
        /// </summary>
        private const string CheckSignerCertIsInstalledCommandFormat = "if (($sig = Get-AuthenticodeSignature -FilePath '{0}')) {{" +
                                                                       "  $sig.Status -eq 'Valid' -and (" +
                                                                       "    (Test-Path -Path Cert:/LocalMachine/TrustedPublisher/$($sig.SignerCertificate.Thumbprint)) -or" +
                                                                       "     (Test-Path -Path Cert:/CurrentUser/TrustedPublisher/$($sig.SignerCertificate.Thumbprint))" +
                                                                       "  )" +
                                                                       "}} else {{" +
                                                                       "  $false" +
                                                                       "}}";

        /// <summary>
        /// Yields $true when the PowerShell policy registry key is absent. When the key exists, an
        /// ExecutionPolicy value there yields $false; otherwise the result is $true only if
        /// EnableScripts equals 1.
        /// </summary>
        private const string CheckCanChangeExecutionPolicyCommand = "if (Test-Path -Path 'HKLM:\\SOFTWARE\\Policies\\Microsoft\\Windows\\PowerShell') {" +
                                                                    "  if (($policy = Get-ItemProperty -Path 'HKLM:\\SOFTWARE\\Policies\\Microsoft\\Windows\\PowerShell' -Name 'ExecutionPolicy' -ErrorAction SilentlyContinue) -and ($policy)) {" +
                                                                    "    $false" +
                                                                    "  } else {" +
                                                                    "    if (($enabledPolicy = Get-ItemProperty -Path 'HKLM:\\SOFTWARE\\Policies\\Microsoft\\Windows\\PowerShell' -Name 'EnableScripts' -ErrorAction SilentlyContinue) -and ($enabledPolicy)) {" +
                                                                    "      $enabledPolicy.EnableScripts -eq 1" +
                                                                    "    } else {" +
                                                                    "      $false" +
                                                                    "    }" +
                                                                    "  }" +
                                                                    "} else {" +
                                                                    "  $true" +
                                                                    "}";

        /// <summary>
        /// Used when the signer certificate is not a trusted publisher. AllSigned counts as
        /// unusable here because the module could not satisfy it.
        /// </summary>
        private const string CheckUsableExecutionPolicyNoCertificateCommand = "switch (Get-ExecutionPolicy) {" +
                                                                              "  'Undefined'    {$false}" +
                                                                              "  'Restricted'   {$false}" +
                                                                              "  'AllSigned'    {$false}" +
                                                                              "  'RemoteSigned' {$true}" +
                                                                              "  'Bypass'       {$true}" +
                                                                              "  'Unrestricted' {$true}" +
                                                                              "}";

        /// <summary>
        /// Used when the signer certificate is installed. AllSigned becomes usable because the
        /// module's signature is trusted.
        /// </summary>
        private const string CheckUsableExecutionPolicyWithCertificateCommand = "switch (Get-ExecutionPolicy) {" +
                                                                                "  'Undefined'    {$false}" +
                                                                                "  'Restricted'   {$false}" +
                                                                                "  'AllSigned'    {$true}" +
                                                                                "  'RemoteSigned' {$true}" +
                                                                                "  'Bypass'       {$true}" +
                                                                                "  'Unrestricted' {$true}" +
                                                                                "}";

        /// <summary>
        /// Dot-sources a .ps1 file so its functions land in the runspace's own scope.
        /// </summary>
        private const string SourceScriptCommand = ". '{0}'";

        private const string ImportModuleCommand = "Import-Module -Name '{0}'";

        private const string AddSnapinCommand = "Add-PSSnapin -Name '{0}'";

        private const string ScriptSuffix = ".ps1";

        private const string ModuleSuffix = ".psm1";

        private const string BinaryModuleSuffix = ".dll";

        private const string ModuleManifestSuffix = ".psd1";

        /// <summary>
        /// One runspace for the whole process, shared by every factory instance. The module and
        /// snapin registrations belong to each instance, so the runspace holds whatever the
        /// instance that built it had registered.
        /// </summary>
        private static Runspace runspace;

        /// <summary>
        /// Set by any check. Once it is true, SetProcessExecutionPolicy relies on the cached flags
        /// below and skips the checks.
        /// </summary>
        private static bool checkedPowerShellUsability;

        private static bool canVerifySignatures;

        private static bool signerCertInstalled;

        /// <summary>
        /// True when the current policy already permits loading; SetProcessExecutionPolicy then
        /// returns without changing anything.
        /// </summary>
        private static bool canUseExecutionPolicy;

        /// <summary>
        /// Only evaluated when canUseExecutionPolicy comes back false; it decides between throwing
        /// and running ExecutionPolicyCommand.
        /// </summary>
        private static bool canChangeExecutionPolicy;

        /// <summary>
        /// Keyed by the provider's runtime type, so only the first provider of a given type is
        /// kept.
        /// </summary>
        private readonly Dictionary<Type, IPowerShellModuleProvider> powershellModules = new Dictionary<Type, IPowerShellModuleProvider>();

        private readonly List<string> powerShellSnapins = new List<string>();

        private bool disposed;

        public CommandRunnerFactory()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("Constructing {0}", GetType().FullName);
        }

        /// <summary>
        /// Dispose(false) does nothing, so the finalizer never touches the shared runspace.
        /// </summary>
        ~CommandRunnerFactory()
        {
            Dispose(false);
        }

        /// <summary>
        /// Checks against the first registered module only. With no modules there is nothing to
        /// verify, so the policy is marked usable and SetProcessExecutionPolicy skips any change.
        /// </summary>
        public bool CheckPowerShellUsability()
        {
            lock (LockObject)
            {
                if (powershellModules.Count > 0)
                {
                    string psPath = powershellModules.Values.First().GetModulePath();
                    CmdRunnerTraceHelper.Tracer.WriteInformation("Checking execution policy with first registered module: {0}", psPath);
                    return CheckCanRunSignedPowerShellScript(psPath);
                }

                CmdRunnerTraceHelper.Tracer.WriteInformation("No powershell modules registered, assuming inline code only");
                canUseExecutionPolicy = true;
                checkedPowerShellUsability = true;
                return true;
            }
        }

        /// <summary>
        /// Runs the same signature and policy checks on an arbitrary path, without needing a
        /// registered module.
        /// </summary>
        public bool CheckPowerShellUsability(string psPath)
        {
            return CheckCanRunSignedPowerShellScript(psPath);
        }

        public bool IsUsableProcessExecutionPolicy
        {
            // True if the policy either already works or may be changed for the process.
            get { return (canUseExecutionPolicy || canChangeExecutionPolicy); }
        }

        public bool CanVerifySigningBlock
        {
            get { return canVerifySignatures; }
        }

        public string Folder { get; set; }

        public ICommandRunner Create()
        {
            return Create(false);
        }

        /// <summary>
        /// When forceNewRunspace is true, the shared runspace is torn down first, so every runner
        /// created later runs in the new one. Preparation order matters: the policy must allow
        /// loading before snapins and modules are added.
        /// </summary>
        public ICommandRunner Create(bool forceNewRunspace)
        {
            lock (LockObject)
            {
                if (forceNewRunspace)
                {
                    RemoveRunspace();
                }

                if (runspace == null)
                {
                    CreateRunspace();
                    SetProcessExecutionPolicy();
                    AddSnapins();
                    AddModules();
                }

                return new PowerShellCommandRunner(this);
            }
        }

        /// <summary>
        /// A provider whose type is already registered is ignored silently and does not invalidate
        /// the runspace.
        /// </summary>
        public void RegisterModule(IPowerShellModuleProvider module)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }

            lock (LockObject)
            {
                if (!powershellModules.ContainsKey(module.GetType()))
                {
                    CmdRunnerTraceHelper.Tracer.WriteInformation("Registered module {0}", module.GetType().FullName);
                    powershellModules.Add(module.GetType(), module);

                    // Dropping the runspace makes the next Create or Runspace access rebuild it
                    // and import the new module.
                    if (runspace != null)
                    {
                        RemoveRunspace();
                    }
                }
            }
        }

        /// <summary>
        /// Duplicates are found with an exact, case-sensitive string match.
        /// </summary>
        public void RegisterSnapin(string snapinName)
        {
            if (string.IsNullOrEmpty(snapinName))
            {
                throw new ArgumentNullException("snapinName");
            }

            lock (LockObject)
            {
                if (!powerShellSnapins.Contains(snapinName))
                {
                    CmdRunnerTraceHelper.Tracer.WriteInformation("Registered snapin {0}", snapinName);
                    powerShellSnapins.Add(snapinName);

                    if (runspace != null)
                    {
                        RemoveRunspace();
                    }
                }
            }
        }

        /// <summary>
        /// Lazily builds and prepares the shared runspace in the same order as Create. Any failure
        /// while preparing removes the runspace, so the next access tries again from scratch.
        /// </summary>
        internal Runspace Runspace
        {
            get
            {
                lock (LockObject)
                {
                    if (runspace == null)
                    {
                        CreateRunspace();
                        SetProcessExecutionPolicy();
                        AddSnapins();
                        AddModules();
                    }

                    return runspace;
                }
            }
        }

        /// <summary>
        /// The runspace uses the custom PowerShellHost and is opened at once, so pipelines can be
        /// created on it directly.
        /// </summary>
        private static void CreateRunspace()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("Creating runspace");
            var powerShellHost = new PowerShellHost();
            runspace = RunspaceFactory.CreateRunspace(powerShellHost);
            runspace.Open();
        }

        /// <summary>
        /// Can be called repeatedly; a null runspace is left unchanged. Many error paths rely on
        /// this and call it more than once.
        /// </summary>
        private static void RemoveRunspace()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("Removing runspace");
            if (runspace != null)
            {
                runspace.Dispose();
                runspace = null;
            }
        }

        /// <summary>
        /// Doubles single quotes so a path can sit inside a '...' literal; for example a'b.ps1
        /// becomes a''b.ps1. Null or empty values are returned unchanged.
        /// </summary>
        private static string EscapeSingleQuoted(string value)
        {
            return string.IsNullOrEmpty(value) ? value : CodeGeneration.EscapeSingleQuotedStringContent(value);
        }

        /// <summary>
        /// Sets the checked flag before anything can fail. If the signature cannot be verified, the
        /// method returns false without updating the policy flags, and SetProcessExecutionPolicy
        /// then throws unless canChangeExecutionPolicy was set by an earlier check.
        /// </summary>
        private static bool CheckCanRunSignedPowerShellScript(string psPath)
        {
            checkedPowerShellUsability = true;
            // The certificate check must run first, because CanUseProcessExecutionPolicy reads
            // signerCertInstalled to choose its policy table.
            if (CanVerifySignedPowerShell(psPath))
            {
                CheckSignerCertInstalled(psPath);
                return CanUseProcessExecutionPolicy();
            }

            return false;
        }

        /// <summary>
        /// Exceptions from Invoke are not caught here and reach the caller, but the finally block
        /// still disposes the temporary runspace.
        /// </summary>
        private static bool CanVerifySignedPowerShell(string path)
        {
            lock (LockObject)
            {
                if (runspace == null)
                {
                    CreateRunspace();
                }

                if (runspace != null)
                {
                    try
                    {
                        CmdRunnerTraceHelper.Tracer.WriteInformation("Checking Signed Powershell can be verified");
                        Collection<PSObject> pipelineResults = runspace.CreatePipeline(String.Format("Get-AuthenticodeSignature '{0}'", EscapeSingleQuoted(path))).Invoke();
                        // An empty result or a non-Signature object leaves canVerifySignatures at
                        // its previous value and returns false.
                        if (pipelineResults != null && pipelineResults.Count > 0)
                        {
                            var signature = pipelineResults[0].BaseObject as Signature;
                            canVerifySignatures = (signature != null) && (signature.Status == SignatureStatus.Valid);
                            CmdRunnerTraceHelper.Tracer.WriteInformation("Signed Powershell can{0} be verified", canVerifySignatures ? string.Empty : "not");
                            return canVerifySignatures;
                        }
                    }
                    finally
                    {
                        RemoveRunspace();
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Any failure, including being unable to create a runspace, counts as the certificate not
        /// being installed, so the check falls back to the stricter no-certificate policy table.
        /// </summary>
        private static void CheckSignerCertInstalled(string path)
        {
            lock (LockObject)
            {
                if (runspace == null)
                {
                    CreateRunspace();
                }

                if (runspace != null)
                {
                    try
                    {
                        CmdRunnerTraceHelper.Tracer.WriteInformation("Checking Signed Powershell certificate is installed");
                        Collection<PSObject> result = runspace.CreatePipeline(String.Format(CheckSignerCertIsInstalledCommandFormat, EscapeSingleQuoted(path))).Invoke();
                        if (result != null && result.Count > 0)
                        {
                            signerCertInstalled = Convert.ToBoolean(result[0].BaseObject);
                            CmdRunnerTraceHelper.Tracer.WriteInformation("Powershell signing certificate is{0} installed", signerCertInstalled ? string.Empty : " not");
                        }
                    }
                    catch
                    {
                        signerCertInstalled = false;
                    }
                    finally
                    {
                        RemoveRunspace();
                    }
                }
                else
                {
                    signerCertInstalled = false;
                }
            }
        }

        /// <summary>
        /// Returns true if the policy is usable as it stands, or else if group policy allows
        /// changing it. For example, under AllSigned without a trusted signer the first query
        /// yields false, so the registry query decides.
        /// </summary>
        private static bool CanUseProcessExecutionPolicy()
        {
            lock (LockObject)
            {
                if (runspace == null)
                {
                    CreateRunspace();
                }

                if (runspace != null)
                {
                    try
                    {
                        CmdRunnerTraceHelper.Tracer.WriteInformation("Checking powershell execution policy with {0}certificate", signerCertInstalled ? string.Empty : "no ");
                        Collection<PSObject> result = runspace.CreatePipeline(signerCertInstalled ? CheckUsableExecutionPolicyWithCertificateCommand : CheckUsableExecutionPolicyNoCertificateCommand).Invoke();
                        if (result != null && result.Count > 0)
                        {
                            canUseExecutionPolicy = Convert.ToBoolean(result[0].BaseObject);
                            CmdRunnerTraceHelper.Tracer.WriteInformation("Execution policy is {0}", canUseExecutionPolicy ? "usable" : "not usable");
                            if (!canUseExecutionPolicy)
                            {
                                // The same temporary runspace is reused for this query before the
                                // finally block disposes it.
                                result = runspace.CreatePipeline(CheckCanChangeExecutionPolicyCommand).Invoke();
                                if (result != null && result.Count > 0)
                                {
                                    canChangeExecutionPolicy = Convert.ToBoolean(result[0].BaseObject);
                                    CmdRunnerTraceHelper.Tracer.WriteInformation("Execution policy is {0}", canChangeExecutionPolicy ? "changeable" : "not changeable");
                                    return canChangeExecutionPolicy;
                                }
                            }

                            // Also reached when the policy is unusable but the registry query
                            // returned nothing; in that case the result is false.
                            return canUseExecutionPolicy;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any failure in either query is wrapped in PowerShellExecutionException,
                        // and the runspace is still removed.
                        throw new PowerShellExecutionException(Resources.CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy, exception);
                    }
                    finally
                    {
                        RemoveRunspace();
                    }
                }

                CmdRunnerTraceHelper.Tracer.WriteError("Could not create runspace to check powershell execution policy");
                return false;
            }
        }

        /// <summary>
        /// Must run right after CreateRunspace, because it may call the check methods, which
        /// dispose the shared runspace.
        /// </summary>
        private void SetProcessExecutionPolicy()
        {
            if (!checkedPowerShellUsability)
            {
                CheckPowerShellUsability();
                // The checks above disposed the runspace that Create had just opened, so it is
                // opened again here before the policy is set.
                CreateRunspace();
            }

            if (canUseExecutionPolicy)
            {
                return;
            }

            // Neither usable nor changeable, meaning the registry policy key blocks the change.
            // The runspace is dropped so the next attempt starts clean.
            if (!canChangeExecutionPolicy)
            {
                CmdRunnerTraceHelper.Tracer.WriteError("Cannot set Powershell execution policy, set by GPO");
                RemoveRunspace();
                throw new PowerShellExecutionException(Resources.CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy);
            }

            try
            {
                CmdRunnerTraceHelper.Tracer.WriteInformation("Setting powershell execution policy");
                // Changes the policy only for this process and affects pipelines that run later in
                // this runspace.
                runspace.CreatePipeline(ExecutionPolicyCommand).Invoke();
            }
            catch (Exception exception)
            {
                CmdRunnerTraceHelper.Tracer.WriteError("Failed to set Powershell execution policy");
                RemoveRunspace();
                throw new PowerShellExecutionException(Resources.CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy, exception);
            }
        }

        private void AddModules()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("PS module count {0}", powershellModules.Count);

            foreach (IPowerShellModuleProvider module in powershellModules.Values)
            {
                AddModule(module);
            }
        }

        /// <summary>
        /// Stops at the first snapin that fails and removes the runspace, so a partly loaded
        /// runspace is never kept.
        /// </summary>
        private void AddSnapins()
        {
            CmdRunnerTraceHelper.Tracer.WriteInformation("PS snapin count {0}", powerShellSnapins.Count);

            foreach (string snapinName in powerShellSnapins)
            {
                try
                {
                    InvokeAddSnapin(snapinName);
                }
                catch (Exception exception)
                {
                    RemoveRunspace();
                    throw new PowerShellModuleException(String.Format(Resources.CommandRunnerFactory_AddSnapin_Failed_to_add_required_snapin, snapinName), exception);
                }
            }
        }

        /// <summary>
        /// Checks that the file exists, then checks its signature, then loads it. If any step
        /// fails, the runspace is dropped and the error is wrapped with the module path.
        /// </summary>
        private static void AddModule(IPowerShellModuleProvider module)
        {
            string modulePath = string.Empty;

            try
            {
                modulePath = CheckModuleExists(module);
                CheckModuleIsSigned(modulePath);
                AddModuleToRunspace(modulePath);
            }
            catch (Exception exception)
            {
                RemoveRunspace();
                if (exception is FileNotFoundException)
                {
                    // A missing file leaves modulePath empty, so the path is taken from the
                    // exception for the message.
                    modulePath = ((FileNotFoundException)exception).FileName;
                }

                throw new PowerShellModuleException(string.Format(Resources.CommandRunnerFactory_AddModule_Failed_to_import_required_module, modulePath), exception);
            }
        }

        /// <summary>
        /// Matching is case-sensitive on the suffix, so a path ending in .PS1 or any other suffix
        /// is neither sourced nor imported, and no error is raised.
        /// </summary>
        private static void AddModuleToRunspace(string modulePath)
        {
            if (IsPowerShellScript(modulePath))
            {
                InvokeSourceScript(modulePath);
            }
            else if (IsPowerShellModule(modulePath))
            {
                InvokeImportModule(modulePath);
            }
        }

        private static bool IsPowerShellScript(string path)
        {
            return !string.IsNullOrEmpty(path) && path.EndsWith(ScriptSuffix);
        }

        private static bool IsPowerShellModule(string path)
        {
            return !string.IsNullOrEmpty(path) &&
                   (path.EndsWith(ModuleSuffix) || path.EndsWith(BinaryModuleSuffix) || path.EndsWith(ModuleManifestSuffix));
        }

        /// <summary>
        /// Removes the runspace before throwing; the caller removes it again, which is harmless.
        /// </summary>
        private static string CheckModuleExists(IPowerShellModuleProvider module)
        {
            string path = module.GetModulePath();
            CmdRunnerTraceHelper.Tracer.WriteInformation("Loading PS from {0}", path);

            if (!File.Exists(path))
            {
                RemoveRunspace();
                throw new FileNotFoundException(Resources.CommandRunnerFactory_AddModule_PowerShell_module_not_found, path);
            }

            return path;
        }

        /// <summary>
        /// Requires exactly one result whose Status reads Valid. Zero or several results also fail,
        /// with an empty status message in the exception text.
        /// </summary>
        private static void CheckModuleIsSigned(string module)
        {
            bool valid = false;
            string status = string.Empty;
            string statusMessage = string.Empty;

            string command = string.Format("Get-AuthenticodeSignature '{0}'", EscapeSingleQuoted(module));
            var results = runspace.CreatePipeline(command).Invoke();

            if(results.Count == 1)
            {
                status = results[0].Members["Status"].Value.ToString();
                statusMessage = results[0].Members["StatusMessage"].Value.ToString();
                valid = status.Equals("Valid");
            }

            if(!valid)
            {
                throw new InvalidOperationException(string.Format(Resources.PowerShellCommandRunner_CheckModuleSignedError, statusMessage));
            }
        }

        private static void InvokeSourceScript(string module)
        {
            string importCommand = string.Format(SourceScriptCommand, EscapeSingleQuoted(module));

            CmdRunnerTraceHelper.Tracer.WriteInformation("Executing: " + importCommand);

            var pipeline = runspace.CreatePipeline(importCommand);
            pipeline.Invoke();
            // Invoke does not throw on non-terminating errors, so the error stream is checked and
            // its first record becomes the exception message.
            if (pipeline.Error != null && pipeline.Error.Count != 0)
            {
                throw new InvalidOperationException(pipeline.Error.Peek().ToString());
            }
        }

        private static void InvokeImportModule(string module)
        {
            string importCommand = string.Format(ImportModuleCommand, EscapeSingleQuoted(module));

            CmdRunnerTraceHelper.Tracer.WriteInformation("Executing: " + importCommand);

            var pipeline = runspace.CreatePipeline(importCommand);
            pipeline.Invoke();
            if (pipeline.Error != null && pipeline.Error.Count != 0)
            {
                throw new InvalidOperationException(pipeline.Error.Peek().ToString());
            }
        }

        private static void InvokeAddSnapin(string snapin)
        {
            string addSnapinCommand = string.Format(AddSnapinCommand, EscapeSingleQuoted(snapin));

            CmdRunnerTraceHelper.Tracer.WriteInformation("Executing: " + addSnapinCommand);

            var pipeline = runspace.CreatePipeline(addSnapinCommand);
            pipeline.Invoke();
            if (pipeline.Error != null && pipeline.Error.Count != 0)
            {
                throw new InvalidOperationException(pipeline.Error.Peek().ToString());
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only explicit disposal acts; the disposed flag makes repeated calls do nothing. Because
        /// the runspace is static, this disposes the runspace shared by all instances, and the next
        /// Create or Runspace access rebuilds it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                try
                {
                    // Cleanup managed and unmanaged disposable instances
                    if (runspace != null)
                    {
                        runspace.Dispose();
                        runspace = null;
                    }
                }
                finally
                {
                    disposed = true;
                }
            }
        }

        #endregion IDisposable
    }
}
