/*
 * Runs Windows Installer packages for installer steps that share an Engine property store. Each
 * public method reads its inputs from string keys in that store, checks, installs, upgrades or
 * uninstalls through msiexec, and writes back results, failure text, exit codes and the msiexec
 * log path under the keys declared here for later steps to read. To decide between install,
 * upgrade and no action, it reads package metadata straight from the .msi database and compares it
 * with installed products found by upgrade code. Queued command lines kept as registry values are
 * replayed in order and marked done by blanking them. LaunchMsiLogAnalyzer passes the recorded
 * msiexec log to an analyzer executable, except when a named server setup program is the parent
 * process, which it finds through process performance counters.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using Obrotro.Cxmi.Common;

    using Obrotro.Cxmi.Core;

    using Obrotro.DeliveryServices.Framework.Diagnostics;

    using Microsoft.Deployment.WindowsInstaller;

    /// <summary>
    /// Actions that can be performed against an existing installation  
    /// </summary>
    public static class MsiActions
    {
        /// <summary>
        /// Msi Product Code description key. Contains the Product Code of Msi, a guid used to uniquely identify and installation of Msi.
        /// </summary>
        public const string MsiProductCode = "MsiActions.MsiProductCode"; 

        /// <summary>
        /// Msi Upgrade Code description key. Contains the Upgrade Code of Msi, a guid used to identify upgrades of a given Msi which should be considered the same installation.
        /// </summary>
        public const string MsiUpgradeCode = "MsiActions.UpgradeCode"; 

        /// <summary>
        /// Msi File Name description key. Contains the file name of Msi which will be examined during installation.
        /// </summary>
        public const string FileNamePropertyKey = "MsiActions.FileName"; 

        /// <summary>
        /// Msi Install Path description key. Contains the path to install Msi. If not specified Msi will use defaults from original build.
        /// </summary>
        public const string MsiInstallPath = "MsiActions.InstallPath"; 

        /// <summary>
        /// Error description key. A description of any error will be placed here.
        /// </summary>
        public const string FailurePropertyKey = "MsiActions.Failure"; 

        /// <summary>
        /// Result description key. Placed in property store containing an outcome thats useful for conditional steps in the Engine e.g if the result is 'install' then install a conflicting MSI
        /// </summary>
        public const string ResultPropertyKey = "MsiActions.Result"; 

        /// <summary>
        /// MSI return Code.
        /// </summary>
        public const string MsiReturnCode = "MsiActions.MsiReturnCode"; 

        /// <summary>
        /// MSI Log File Path.
        /// </summary>
        public const string MsiLogFilePath = "MsiActions.MsiLogFilePath"; 

       
        /// <summary>
        /// MSI InstallMode - install/upgrade/conflict/uninstall.
        /// </summary>
        public const string MsiInstallMode = "MsiActions.MsiInstallMode"; 

        /// <summary>
        /// Subkey that lists deferred upgrade actions
        /// </summary>
        private const string UpgradeMsiActionsRegistryKey = @"HKEY_LOCAL_MACHINE\Software\Obrotro\DeliveryServices\UpgradeMsiActions";

         /// <summary>
         /// File name of the analyzer executable, which LaunchMsiLogAnalyzer looks for in a folder
         /// beside the executing assembly's own directory.
         /// </summary>
         private const string _msiLogAnalyzerExeName = "ObrotroMsiLogAnalyzer.exe";

        /// <summary>
        /// Replays msiexec command lines stored as values under the deferred-upgrade registry key,
        /// in the order GetValues returns them. A value that succeeds is overwritten with an empty
        /// string so later calls skip it. The first non-zero exit code stops the loop and leaves
        /// that value and all later ones unchanged, so the next call retries from there. Unlike
        /// IsMsiInstalled and InstallOrUpgradeMsi, this does not clear FailurePropertyKey on entry.
        /// </summary>
        public static void RunDeferredUpgradeMsiActions(Engine engine)
        {
            // The registry is reached only through the IRegistry service, so an implementation
            // must be registered with the service locator before this step runs.
            IRegistry registry = ServiceLocator.GetService<IRegistry>();
            if (registry.KeyExists(UpgradeMsiActionsRegistryKey))
            {
                // Instanciate the list before working with the registry to avoid reentrency issues during the enumeration.
                var values = registry.GetValues(UpgradeMsiActionsRegistryKey).ToList();
                CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::RunDeferredUpgradeMsiActions] Running {0} actions", values.Count());

                // Each value is cast to string, so a non-string registry value throws
                // InvalidCastException, and this method does not catch it.
                foreach (KeyValuePair<string, object> deferredUpgradeMsiAction in values)
                {
                    string command = (string)deferredUpgradeMsiAction.Value;
                    // An empty value is a command that an earlier call already ran successfully.
                    if (!string.IsNullOrEmpty(command))
                    {
                        // The stored value is the whole msiexec argument string; for example a
                        // value of /i "a.msi" /quiet runs msiexec.exe /i "a.msi" /quiet and blocks
                        // until it exits.
                        int result = RunMsiProcess(command);
                        if (result != 0) 
                        {
                            CxmiLog.Instance.Write(LogCategory.Exception, "[MsiActions::RunDeferredUpgradeMsiActions] Error attempting to run '{0}': {1}", deferredUpgradeMsiAction.Value, result.ToString(CultureInfo.InvariantCulture));
                            // There was a problem executing the previous steps, we need to break out and exit the trolley with failure.
                            engine.PropertyStore[FailurePropertyKey] = string.Format(CultureInfo.InvariantCulture, "Error running deferred MSI action: '{0}'", result.ToString(CultureInfo.InvariantCulture));
                            // The exit code goes to MsiReturnCode and to the generic ExitCode key,
                            // the same pair that InstallMsi and both uninstall methods write when
                            // they fail.
                            engine.PropertyStore[MsiReturnCode] = result.ToString(CultureInfo.InvariantCulture);
                            engine.PropertyStore["ExitCode"] = result.ToString(CultureInfo.InvariantCulture);
                            // Returning here skips the remaining commands even if they are
                            // independent of the failed one.
                            return;
                        }
                        else
                        {
                            // If it runs successfully, we flag the command as 'done'.
                            registry.SetValue(UpgradeMsiActionsRegistryKey, deferredUpgradeMsiAction.Key, string.Empty);
                        }
                    }
                    else
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::RunDeferredUpgradeMsiActions] Command for '{0}' already executed, skipping", deferredUpgradeMsiAction.Key);
                    }
                }
            }
            else
            {
                CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::RunDeferredUpgradeMsiActions] No actions to run");
            }          
        }

        /// <summary>
        /// Determines if an installation of the specified Msi exists. Success stored in property store back in ResultPropertyKey, failure in FailurePropertyKey.
        /// </summary>
        /// <param name="engine">ITrolley Engine whose properties are shared amongst steps.</param>
        public static void IsMsiInstalled(Engine engine)
        {
            // Read inputs from ITrolley property store received when step was actioned
            string msiFileName = engine.PropertyStore[FileNamePropertyKey];
            
            // clear results upon entry
            engine.PropertyStore[FailurePropertyKey] = string.Empty;
            // Both outputs are cleared first so a value left by an earlier step cannot be read as
            // this call's outcome; when an exception is caught, ResultPropertyKey stays empty and
            // only FailurePropertyKey is set.
            engine.PropertyStore[ResultPropertyKey] = string.Empty;

            // Perform requested operation
            try
            {
                // Get the Msi file we wish to examine
                if (string.IsNullOrEmpty(msiFileName))
                {
                    // These throws are caught below and turned into FailurePropertyKey text, so
                    // callers never see an exception from this method.
                    throw new Exception("No Msi file name specified.");
                }
                FileInfo msiFileInfo = new FileInfo(msiFileName);
                if (!msiFileInfo.Exists)
                {
                    throw new FileNotFoundException("Msi file not found", msiFileName);
                }

                CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::IsMsiInstalled] Checking for Msi '{0}'", msiFileInfo.FullName);
                // Opens the package file read-only to get its ProductCode, UpgradeCode and
                // ProductVersion; an unreadable file or bad version string throws into the catch.
                MsiInfo info = GetMsiInfoFromFile(msiFileInfo.FullName);

                // Any installed product in the same upgrade family counts as installed, whatever
                // its version or product code; only the first match is logged.
                var relatedProducts = ProductInstallation.GetRelatedProducts(info.UpgradeCode);
                ProductInstallation installedProduct = relatedProducts.FirstOrDefault();
                if (installedProduct == null)
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::IsMsiInstalled] No installed Msi found for '{0}'", msiFileInfo.Name, info.Version);
                    // The result is the string "0" for not installed and "1" for installed.
                    engine.PropertyStore[ResultPropertyKey] = "0";
                }
                else
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::IsMsiInstalled] Found installed Msi for '{0}', version {1} with product code '{2}' installed on {3} UTC", installedProduct.ProductName, installedProduct.ProductVersion, installedProduct.ProductCode, installedProduct.InstallDate.ToUniversalTime());
                    engine.PropertyStore[ResultPropertyKey] = "1";
                }
            }
            catch (Exception ex)
            {
                CxmiLog.Instance.Write(LogCategory.Exception, "[MsiActions::IsMsiInstalled] Exception caught handling Msi '{0}'{1}{2}", msiFileName, Environment.NewLine, ex.ToString());
                engine.PropertyStore[FailurePropertyKey] = ex.Message;
            }
        }

        /// <summary>
        /// Installs a given Msi file with optional path and log name. Success stored in property store back in ResultPropertyKey, failure in FailurePropertyKey.
        /// </summary>
        /// <param name="engine">ITrolley Engine whose properties are shared amongst steps.</param>
        public static void InstallOrUpgradeMsi(Engine engine)
        {
            // Read inputs from ITrolley property store received when step was actioned
            string msiFileName = engine.PropertyStore[FileNamePropertyKey];
            // The install path may be missing or empty; InstallMsi then passes INSTALLDIR="" to
            // msiexec.
            string installPath = engine.PropertyStore[MsiInstallPath];

            // clear results upon entry
            engine.PropertyStore[FailurePropertyKey] = string.Empty;
            engine.PropertyStore[ResultPropertyKey] = string.Empty;
            // MsiInstallMode is "install" on every path through this method, including the upgrade
            // branch.
            engine.PropertyStore[MsiInstallMode] = "install";

            // Perform requested operation
            try
            {
                // Get the Msi file we wish to install
                if (string.IsNullOrEmpty(msiFileName))
                {
                    throw new Exception("No Msi file name specified.");
                }
                FileInfo msiFileInfo = new FileInfo(msiFileName);
                if (!msiFileInfo.Exists)
                {
                    throw new FileNotFoundException("Msi file not found", msiFileName);
                }

                CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::InstallOrUpgradeMsi] Checking for Msi '{0}'", msiFileInfo.FullName);

                string logPathToVerify = string.Empty;

                // Only the directory of the command-line log file is used; the msiexec log gets
                // its own name in that folder.
                if (engine.PropertyStore.ContainsKey("CommandLineArgs.logfile"))
                {
                    logPathToVerify = engine.PropertyStore["CommandLineArgs.logfile"];
                }

                // For example a logfile of C:\logs\setup.log gives C:\logs; an absent or empty
                // logfile gives a fixed Temp subfolder under the Windows directory.
                logPathToVerify = string.IsNullOrEmpty(logPathToVerify) ? Environment.GetEnvironmentVariable("windir") + "\\Temp\\StoreFront" : Path.GetDirectoryName(logPathToVerify);

                // For example, Foo.msi produces a log named ObrotroMsi-Foo-<timestamp suffix>.log
                // in that folder.
                string msiLogName = Path.Combine(string.Format("{0}\\ObrotroMsi-{1}-{2}.log", logPathToVerify, Path.GetFileNameWithoutExtension(msiFileInfo.Name), FrameworkTraceHelper.GetTimeStampSuffix()));

                // Package metadata is read after the log name is built, so a damaged package fails
                // here and nothing is installed.
                MsiInfo info = GetMsiInfoFromFile(msiFileInfo.FullName);

                // Only the first related product is compared. If none is installed, the result is
                // "install"; a newer package gives "upgrade"; an equal or older one leaves the
                // result empty.
                var relatedProducts = ProductInstallation.GetRelatedProducts(info.UpgradeCode);
                ProductInstallation installedProduct = relatedProducts.FirstOrDefault();
                if (installedProduct == null)
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::InstallOrUpgradeMsi] No installed Msi found for '{0}', installing version {1} now", msiFileInfo.Name, info.Version);
                    engine.PropertyStore[MsiInstallMode] = "install";
                    // InstallMsi reports a non-zero msiexec exit through the failure keys instead
                    // of throwing, so ResultPropertyKey is still set afterwards; later steps must
                    // check FailurePropertyKey to tell success from failure.
                    InstallMsi(engine, msiFileInfo.FullName, installPath, msiLogName);
                    engine.PropertyStore[ResultPropertyKey] = "install";
                }
                else
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::InstallOrUpgradeMsi] Found installed Msi for '{0}', version {1} with product code '{2}' installed on {3} UTC", installedProduct.ProductName, installedProduct.ProductVersion, installedProduct.ProductCode, installedProduct.InstallDate.ToUniversalTime());

                    // Perform a basic comparison: If incoming version is greater than existing, we will install the incoming version.
                    if (info.Version > installedProduct.ProductVersion)
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::InstallOrUpgradeMsi] Incoming Msi for version {0} indicates upgrade required from installed version {1}", info.Version, installedProduct.ProductVersion);
                        InstallMsi(engine, msiFileInfo.FullName, installPath, msiLogName);
                        engine.PropertyStore[ResultPropertyKey] = "upgrade";
                    }
                    else
                    {
                        CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::InstallOrUpgradeMsi] Incoming Msi for version {0} indicates no action required from installed version {1}", info.Version, installedProduct.ProductVersion);
                    }
                }
            }
            catch (Exception ex)
            {
                CxmiLog.Instance.Write(LogCategory.Exception, "[MsiActions::InstallOrUpgradeMsi] Exception caught handling Msi '{0}'{1}{2}", msiFileName, Environment.NewLine, ex.ToString());
                engine.PropertyStore[FailurePropertyKey] = ex.Message;
            }
        }

        /// <summary>
        /// Uninstalls MSI given upgrade code
        /// </summary>
        /// <param name="engine">ITrolley Engine whose properties are shared amongst steps.</param>
        public static void UninstallMsiUsingUpgradeCode(Engine engine)
        {
            // The upgrade code identifies the product family, so whichever installed member is
            // found first is the one removed.
            string upgradeCode = engine.PropertyStore[MsiUpgradeCode];

            // clear results upon entry
            engine.PropertyStore[FailurePropertyKey] = string.Empty;
            engine.PropertyStore[MsiInstallMode] = "install";

            // Perform requested operation
            try
            {
                if (string.IsNullOrEmpty(upgradeCode))
                {
                    throw new Exception("No Msi upgrade code specified.");
                }

                // If no installed product has this upgrade code, the method ends without running
                // msiexec and without writing a failure.
                var relatedProducts = ProductInstallation.GetRelatedProducts(upgradeCode);
                ProductInstallation installedProduct = relatedProducts.FirstOrDefault();

                if (installedProduct != null)
                {
                    string productName = installedProduct.ProductName;
                    CxmiLog.Instance.Write(
                        LogCategory.Verbose,
                        "[MsiActions::UninstallMsiUsingUpgradeCode] Uninstalling Msi - Name: {0}, ProductCode '{1}'",
                        productName,
                        installedProduct.ProductCode);
                    string logPathToVerify = string.Empty;
                    if (engine.PropertyStore.ContainsKey("CommandLineArgs.logfile"))
                    {
                        logPathToVerify = engine.PropertyStore["CommandLineArgs.logfile"];
                    }
                    logPathToVerify = string.IsNullOrEmpty(logPathToVerify) ? Environment.GetEnvironmentVariable("windir") + "\\Temp\\StoreFront" : Path.GetDirectoryName(logPathToVerify);
                    // The log name uses the product name with spaces removed; for example a
                    // product named Web Store gives WebStore in the file name.
                    string msiLogName = Path.Combine(
                        string.Format("{0}\\ObrotroMsi-{1}-{2}.log", logPathToVerify, installedProduct.ProductName.Replace(" ", string.Empty), FrameworkTraceHelper.GetTimeStampSuffix()));

                    // Uninstall using msiexec
                    string commandLineArgs = string.Format(
                        CultureInfo.InvariantCulture,
                        @"/uninstall {0} /quiet /lv* ""{1}""",
                        installedProduct.ProductCode,
                        msiLogName);
                    // msiexec runs hidden with /quiet and a full verbose log (/lv*) written to
                    // msiLogName.
                    ProcessStartInfo msiProcessInfo = new ProcessStartInfo("msiexec", commandLineArgs) 
                                                          { 
                                                              WindowStyle = ProcessWindowStyle.Hidden, 
                                                              UseShellExecute = false
                                                          };

                    // The log path is stored before msiexec starts, so LaunchMsiLogAnalyzer can
                    // find the log after a successful uninstall as well as after a failed one.
                    engine.PropertyStore[MsiLogFilePath] = msiLogName;
                    Process msiExecProcess = Process.Start(msiProcessInfo);
                    // Waits with no timeout; this step blocks for as long as msiexec runs.
                    msiExecProcess.WaitForExit();
                    CxmiLog.Instance.Write(
                        LogCategory.Verbose,
                        "[MsiActions::UninstallMsiUsingUpgradeCode] Uninstalled Msi - Name: {0}, ProductCode '{1}'",
                        productName,
                        installedProduct.ProductCode);
                    // Only a zero exit code counts as success; any other value is written to the
                    // failure, ExitCode and MsiReturnCode keys.
                    if (msiExecProcess.ExitCode != 0)
                    {
                        CxmiLog.Instance.Write(
                            LogCategory.Exception,
                            "[MsiActions::UninstallMsiUsingUpgradeCode] Error {0} occured during uninstall of '{1}'",
                            msiExecProcess.ExitCode.ToString(CultureInfo.InvariantCulture),
                            productName);
                        engine.PropertyStore[FailurePropertyKey] = "Error " + msiExecProcess.ExitCode.ToString(CultureInfo.InvariantCulture)
                                         + " occured during uninstall of "
                                         + productName;

                        engine.PropertyStore[MsiLogFilePath] = msiLogName;
                        engine.PropertyStore["ExitCode"] = msiExecProcess.ExitCode.ToString(CultureInfo.InvariantCulture);
                        engine.PropertyStore[MsiReturnCode] = msiExecProcess.ExitCode.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged on separate lines, and only the message
                // goes to FailurePropertyKey.
                CxmiLog.Instance.Write(
                    LogCategory.Exception,
                    "[MsiActions::UninstallMsiUsingUpgradeCode] Exception caught attempting to uninstall Msi '{0}'{1}{2}{3}{4}",
                    upgradeCode,
                    Environment.NewLine,
                    ex.Message,
                    Environment.NewLine,
                    ex.StackTrace);
                engine.PropertyStore[FailurePropertyKey] = ex.Message;
            }
        }

        /// <summary>
        /// Uninstalls MSI given product code
        /// </summary>
        /// <param name="engine">ITrolley Engine whose properties are shared amongst steps.</param>
        public static void UninstallMsiUsingProductCode(Engine engine)
        {
            string msiProductCode = engine.PropertyStore[MsiProductCode];
            // This method does not clear FailurePropertyKey on entry, so the key keeps any earlier
            // value when this uninstall succeeds.
            engine.PropertyStore[MsiInstallMode] = "uninstall";

            // Perform requested operation
            try
            {
                if (string.IsNullOrEmpty(msiProductCode))
                {
                    throw new Exception("No Msi upgrade code specified.");
                }

                // Scans every installed product for an exact, case-sensitive string match on the
                // product code, so the input must have the same letter case and braces as the
                // installed code.
                var productsToUninstall = ProductInstallation.AllProducts.Where(prod => prod.ProductCode == msiProductCode);

                ProductInstallation installedProduct = productsToUninstall.FirstOrDefault();

                if (installedProduct != null)
                {
                    string logPathToVerify = string.Empty;
                    if (engine.PropertyStore.ContainsKey("CommandLineArgs.logfile"))
                    {
                        logPathToVerify = engine.PropertyStore["CommandLineArgs.logfile"];
                    }
                    logPathToVerify = string.IsNullOrEmpty(logPathToVerify) ? Environment.GetEnvironmentVariable("windir") + "\\Temp\\StoreFront" : Path.GetDirectoryName(logPathToVerify);
                    // Here the log is named after the product code, not the product name.
                    var msiLogName = Path.Combine(
                        string.Format("{0}\\ObrotroMsi-{1}-{2}.log", logPathToVerify, installedProduct.ProductCode.ToString(), FrameworkTraceHelper.GetTimeStampSuffix()));

                    CxmiLog.Instance.Write(
                        LogCategory.Verbose,
                        "[MsiActions::UninstallMsiUsingProductCode] Uninstalling Msi - Name: {0}, ProductCode '{1}'",
                        installedProduct.ProductName,
                        installedProduct.ProductCode);

                    // Uninstall using msiexec
                    string commandLineArgs = string.Format(
                        CultureInfo.InvariantCulture,
                        @"/uninstall {0} /quiet /lv* ""{1}""",
                        installedProduct.ProductCode,
                        msiLogName);
                    ProcessStartInfo msiProcessInfo = new ProcessStartInfo("msiexec", commandLineArgs) 
                                                          { 
                                                              WindowStyle = ProcessWindowStyle.Hidden, 
                                                              UseShellExecute = false
                                                          };

                    // Same hidden, quiet, verbose-logged msiexec uninstall as the upgrade-code
                    // variant, waiting with no timeout.
                    Process msiExecProcess = Process.Start(msiProcessInfo);
                    msiExecProcess.WaitForExit();
                    CxmiLog.Instance.Write(
                        LogCategory.Verbose,
                        "[MsiActions::UninstallMsiUsingProductCode] Uninstalled Msi - Name: {0}, ProductCode '{1}'",
                        installedProduct.ProductName,
                        installedProduct.ProductCode);
                    if (msiExecProcess.ExitCode != 0)
                    {
                        CxmiLog.Instance.Write(
                            LogCategory.Exception,
                            "[MsiActions::UninstallMsiUsingProductCode] Error {0} occured during uninstallation of '{1}'",
                            msiExecProcess.ExitCode.ToString(CultureInfo.InvariantCulture),
                            installedProduct.ProductCode.ToString());
                        engine.PropertyStore[FailurePropertyKey] = "Error " + msiExecProcess.ExitCode.ToString(CultureInfo.InvariantCulture)
                                         + " occured during uninstallation of "
                                         + installedProduct.ProductCode.ToString();

                            // In this method the log path is stored only on failure, so the
                            // analyzer gets no log path after a successful uninstall by product
                            // code.
                            engine.PropertyStore[MsiLogFilePath] = msiLogName;
                            engine.PropertyStore["ExitCode"] = msiExecProcess.ExitCode.ToString(CultureInfo.InvariantCulture);
                            engine.PropertyStore[MsiReturnCode] = msiExecProcess.ExitCode.ToString(CultureInfo.InvariantCulture);
                        }
                }
            }
            catch (Exception ex)
            {
                // Every exception, including the one raised for a missing input, ends up here as
                // FailurePropertyKey text.
                CxmiLog.Instance.Write(
                    LogCategory.Exception,
                    "[MsiActions::UninstallMsiUsingProductCode] Exception caught attempting to uninstall Msi '{0}{1}{2}{3}{4}",
                    msiProductCode,
                    Environment.NewLine,
                    ex.Message,
                    Environment.NewLine,
                    ex.StackTrace);
                engine.PropertyStore[FailurePropertyKey] = ex.Message;
            }
        }

        /// <summary>
        /// Extracts key information regarding installation of the Msi.
        /// </summary>
        /// <param name="fileName">Msi file to examine.</param>
        /// <returns>Collection of key information regarding an Msi for install/upgrade determinations.</returns>
        private static MsiInfo GetMsiInfoFromFile(string fileName)
        {
            MsiInfo info;
            
            // The package is opened read-only and released by the using block, so reading it does
            // not keep it locked for the msiexec run that follows.
            using (Microsoft.Deployment.WindowsInstaller.Database database = new Database(fileName, DatabaseOpenMode.ReadOnly))
            {
                info = new MsiInfo();
                info.ProductCode = (string)database.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = 'ProductCode'");
                info.UpgradeCode = (string)database.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = 'UpgradeCode'");
                // If ProductVersion is missing or cannot be parsed as a version string, the
                // Version constructor throws; the calling step catches it and reports it as
                // failure text.
                info.Version = new Version((string)database.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = 'ProductVersion'"));
            }

            return info;
        }

        /// <summary>
        /// Installs an Msi, passing in optional Install Path and Log parameters.
        /// </summary>
        /// <param name="engine">Obrotro Engine wrapper around ITrolley steps, procedures and properties.</param>
        /// <param name="msiPath">Path to the Msi file to install.</param>
        /// <param name="installPath">Install path to be passed to msi installer.</param>
        /// <param name="logName">Logfile name to be passed to msi installer.</param>
        private static void InstallMsi(Engine engine, string msiPath, string installPath, string logName)
        {
            // Perform install using msiexec as the setupapi may cause deadlocks when processes are running
            string commandLineArgs = string.Format(
                CultureInfo.InvariantCulture,
                @"/i ""{0}"" /quiet /qn /lv* ""{1}"" REBOOT=ReallySuppress MSICLIENTUSESEXTERNALUI=1 INSTALLDIR=""{2}""",
                msiPath,
                logName,
                (installPath ?? string.Empty).Replace("\"", string.Empty));
            // For example, msiPath C:\pkg\a.msi with installPath C:\Apps\"X" gives
            // INSTALLDIR="C:\Apps\X": quotes are removed so the path cannot close the quoted
            // argument early. A null path becomes INSTALLDIR="". REBOOT=ReallySuppress keeps
            // Windows Installer from restarting the machine.
            int result = RunMsiProcess(commandLineArgs);
            // A failure is recorded in the property store rather than thrown, so the calling
            // method keeps running after this returns.
            if (result != 0)
            {
                CxmiLog.Instance.Write(LogCategory.Exception, "[MsiActions::InstallMsi] Error attempting to install '{0}': {1}", msiPath, result);
                engine.PropertyStore[FailurePropertyKey] = string.Format(CultureInfo.InvariantCulture, "Error {0} installing MSI: '{1}'", result.ToString(CultureInfo.InvariantCulture), Path.GetFileName(msiPath));
                engine.PropertyStore[MsiLogFilePath] = logName;
                engine.PropertyStore[MsiReturnCode] = result.ToString(CultureInfo.InvariantCulture);
                engine.PropertyStore["ExitCode"] = result.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Runs msiexec with the given command line, returns the exit code.
        /// </summary>
        /// <param name="commandLineArgs">Arguments to pass in via MsiExec.</param>
        /// <returns>Exit code of the process.</returns>
        private static int RunMsiProcess(string commandLineArgs)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "[MsiActions::RunMsiProcess] Running msiexec.exe with command line '{0}'", commandLineArgs);
            // UseShellExecute is false so msiexec.exe is started directly as a process and its
            // exit code can be read after WaitForExit.
            ProcessStartInfo msiProcessInfo = new ProcessStartInfo("msiexec.exe", commandLineArgs) { CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden };
            Trace.WriteLine("[MsiActions::RunMsiProcess] Executing msi now");
            Process msiExecProcess = Process.Start(msiProcessInfo);
            // Blocks with no timeout until msiexec exits; every caller depends on this to read
            // ExitCode, where 0 means success.
            msiExecProcess.WaitForExit();
            return msiExecProcess.ExitCode;
        }

        /// <summary>
        /// Launches Msi Log Analyzer if RalveVan installer is not calling Ralvevanserversetup.exe
        /// </summary>
        /// <param name="engine">Obrotro Engine wrapper around.</param>
        public static void LaunchMsiLogAnalyzer(Engine engine)
        {
            CxmiLog.Instance.Write(LogCategory.Verbose, "LaunchMsiLogAnalyzer Started...");
            try
            {
                // The parent is found through performance counters; if that lookup fails, for
                // example because the parent has already exited, the outer catch logs it and the
                // analyzer is not run.
                Process parentProcess = Process.GetCurrentProcess().Parent();
                
                // When the parent is the RalveVan server setup, the analyzer is not run.
                if (parentProcess.ProcessName.ToUpper().Equals("RALVEVANSERVERSETUP"))
                {
                    CxmiLog.Instance.Write(LogCategory.Verbose, "Skipping processing as launched by Ralvevan server metainstaller");
                }
                else
                {
                    // MsiLogFilePath is set only by the paths that store it; when it is absent the
                    // empty path fails File.Exists and the method just logs completion.
                    string msiLogFilePath = string.Empty;
                    if (engine.PropertyStore.ContainsKey(MsiLogFilePath))
                    {
                        msiLogFilePath = engine.PropertyStore[MsiLogFilePath];
                    }

                    CxmiLog.Instance.Write(LogCategory.Verbose, "Processing as launched by storefront metainstaller");

                    if (File.Exists(msiLogFilePath))
                    {
                        try
                        {
                            // The mode passed to the analyzer comes from the "InstallMode" key and
                            // is compared case-insensitively: install 0, uninstall 1, upgrade 2.
                            // An absent key or any other value keeps 0.
                            int installMode = 0;
                            if (engine.PropertyStore.ContainsKey("InstallMode"))
                            {
                                string modeValue = engine.PropertyStore["InstallMode"];
                                switch (modeValue.ToUpper())
                                {
                                    case "INSTALL":
                                        {
                                            installMode = 0;
                                            break;
                                        }

                                    case "UNINSTALL":
                                        {
                                            installMode = 1;
                                            break;
                                        }

                                    case "UPGRADE":
                                        {
                                            installMode = 2;
                                            break;
                                        }
                                }
                            }

                            // The analyzer is expected in a sibling folder of the assembly's
                            // directory; for example an assembly in C:\X\Tasks gives
                            // C:\X\Tasks\..\ followed by the analyzer folder and executable name.
                            FileInfo file = new FileInfo(Assembly.GetExecutingAssembly().Location);
                            string executablePath = string.Empty;
                            if (file.Directory != null)
                            {
                                executablePath = Path.Combine(
                                    file.Directory.FullName, @"..\ObrotroMsiLogAnalyzer\" + MsiActions._msiLogAnalyzerExeName);
                            }
                            else
                            {
                                CxmiLog.Instance.Write(LogCategory.Information, "[MsiActions::LaunchMsiLogAnalyzer] Error finding the directory location of the executable ");
                                return;
                            }

                            if (File.Exists(executablePath))
                            {
                                // Each launch gets a new GUID in "D" format (hyphenated, no
                                // braces) as its session id.
                                var newId = Guid.NewGuid().ToString("D", CultureInfo.InvariantCulture);
                                // For example: -msilogfile "C:\logs\a.log" -mode 2 -sessionid
                                // followed by the GUID.
                                string commandLineArgs = string.Format(
                                    CultureInfo.CurrentCulture, @"-msilogfile ""{0}"" -mode {1} -sessionid {2}", msiLogFilePath, installMode, newId);
                                try
                                {
                                    ProcessStartInfo msiProcessInfo = new ProcessStartInfo(executablePath, commandLineArgs)
                                                                          {
                                                                              CreateNoWindow = true,
                                                                              UseShellExecute = false,
                                                                              WindowStyle = ProcessWindowStyle.Hidden
                                                                          };
                                    Trace.WriteLine("[MsiActions::LaunchMsiLogAnalyzer] Executing Msi Log Analyzer now");
                                    Process msiLogAnalyerProcess = Process.Start(msiProcessInfo);
                                    // The analyzer's exit code is only logged; this method never
                                    // writes to the property store, so analyzer problems never
                                    // fail the step.
                                    msiLogAnalyerProcess.WaitForExit();
                                    CxmiLog.Instance.Write(LogCategory.Information, "[MsiActions::LaunchMsiLogAnalyzer] Call to " + executablePath + " with paramaters " + commandLineArgs + " returned " + msiLogAnalyerProcess.ExitCode);
                                }
                                catch (Exception)
                                {
                                    // Start failures are logged at Information level and
                                    // swallowed, like every other failure in this method.
                                    CxmiLog.Instance.Write(LogCategory.Information, "[MsiActions::LaunchMsiLogAnalyzer] Failed to start process: '{0}' with arguments: '{1}'", executablePath, commandLineArgs);
                                    return;
                                }
                            }
                            else
                            {
                                CxmiLog.Instance.Write(LogCategory.Information, "[MsiActions::LaunchMsiLogAnalyzer] Could not locate Msi Log Analyzer executable to examine failure. '{0}'", executablePath);
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            CxmiLog.Instance.Write(LogCategory.Information, "[MsiActions::LaunchMsiLogAnalyzer] Exception occurred. Ex = '{0}'", ex.Message);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CxmiLog.Instance.Write(LogCategory.Information, "failure during setting  error info, exc = {0}", ex.Message);
            }

            CxmiLog.Instance.Write(LogCategory.Verbose, "LaunchMsiLogAnalyzer Completed.");
        }

        /// <summary>
        /// Finds the indexed process name
        /// </summary>
        /// <param name="pid">the process id.</param>
        /// <returns>The indexed process name.</returns>
        private static string FindIndexedProcessName(int pid)
        {
            // Performance counter instances for processes with the same name are named name,
            // name#1, name#2 and so on. Each one is tried until its ID Process value equals pid;
            // for example with three instances running, the pid might match name#2. If none match,
            // the last name tried is returned, and null is returned when no process of that name
            // is found.
            var processName = Process.GetProcessById(pid).ProcessName;
            var processesByName = Process.GetProcessesByName(processName);
            string processIndexdName = null;

            for (var index = 0; index < processesByName.Length; index++)
            {
                processIndexdName = index == 0 ? processName : processName + "#" + index;
                // A new counter is created for each candidate, and NextValue reads that instance's
                // current process id.
                var processId = new PerformanceCounter("Process", "ID Process", processIndexdName);
                if ((int)processId.NextValue() == pid)
                {
                    return processIndexdName;
                }
            }

            return processIndexdName;
        }

        /// <summary>
        /// Helper method 
        /// </summary>
        /// <param name="indexedProcessName">The indexed process name.</param>
        /// <returns>The process id.</returns>
        private static Process FindPidFromIndexedProcessName(string indexedProcessName)
        {
            // The Creating Process ID counter holds the parent's process id; GetProcessById throws
            // if that process no longer exists.
            var parentId = new PerformanceCounter("Process","Creating Process ID",indexedProcessName);
            return Process.GetProcessById((int)parentId.NextValue());
        }

        /// <summary>
        /// Gets the parent from the given process.
        /// </summary>
        /// <param name="process">Process information.</param>
        /// <returns>the parent process</returns>
        private static Process Parent(this Process process)
        {
            // Maps the process id to its counter instance name, then reads that instance's parent
            // id and returns the parent Process.
            return FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id));
        }
    }	
}
