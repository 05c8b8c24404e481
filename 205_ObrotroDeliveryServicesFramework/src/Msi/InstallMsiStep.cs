/*
 * Installs a single MSI as a deployment step, in one of two modes chosen by the IsUpgrade entry of
 * the property bag. CheckPrerequisites must run first: it creates the Windows installer wrapper
 * and reads the MSI information whose upgrade code Execute and RollBack both use. In normal mode
 * Execute runs msiexec synchronously and fails on a non-zero exit code. In upgrade mode it does
 * not run msiexec; instead it writes the command line as a registry value under UpgradeMsiActions.
 * InstalledHere records whether this step made a change, and RollBack undoes only that change, by
 * uninstalling the MSI or deleting the registry value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Windows.Installer.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Msi
{
    public class InstallMsiStep : DeploymentStep
    {
        /// <summary>
        /// The path and name properties are fixed by the constructor; FullMsiPath is also what
        /// msiexec receives for both install and uninstall.
        /// </summary>
        protected string FullMsiPath { get; set; }
        protected string MsiFileName { get; set; }
        protected string MsiFile { get; set; }
        protected string DeployFolder { get; set; }

        /// <summary>
        /// MSI information
        /// </summary>
        private InstallerInfo MsiInfo { get; set; }

        /// <summary>
        /// Windows installer in use
        /// </summary>
        private IWindowsInstaller Installer { get; set; }

        /// <summary>
        /// Flag to indicate whether the MSI was installed by this deployment or was already installed before
        /// </summary>
        private bool InstalledHere { get; set; }

        /// <summary>
        /// Flag to indicate whether the msi is being installed as part of an upgrade, or is installing side by side
        /// </summary>
        private bool IsUpgrade { get; set; }

        /// <summary>
        /// Det maint prog cmd line assumes msi file name exists in the same directory
        /// </summary>
        /// <param name="fullMsiPath">Full path of the msi</param>
        /// <param name="deployFolder">Installation directory</param>
        public InstallMsiStep(string fullMsiPath, string deployFolder)
        {
            // Empty strings are rejected too, though with ArgumentNullException.
            if (string.IsNullOrEmpty(fullMsiPath))
            {
                throw new ArgumentNullException("fullMsiPath");
            }

            if (String.IsNullOrEmpty(deployFolder))
            {
                throw new ArgumentNullException("deployFolder");
            }

            FullMsiPath = fullMsiPath;
            // Example: fullMsiPath C:\pkg\Foo.msi gives MsiFileName Foo, which is used in log
            // names and as the registry value name, and MsiFile Foo.msi, which is reported in
            // exceptions.
            MsiFileName = Path.GetFileNameWithoutExtension(FullMsiPath);
            MsiFile = Path.GetFileName(FullMsiPath);
            DeployFolder = deployFolder;
            // Both flags start false. CheckPrerequisites sets IsUpgrade, and Execute or
            // DeferInstall sets InstalledHere. RollBack does nothing while InstalledHere is false.
            InstalledHere = false;
            IsUpgrade = false;
        }

        // Gets or sets a control to be able to show ARP entry, users can uninstall from control panel
        public bool HideArpEntry { get; set; }

        private string InstallLogFile
        {
            // Built on every read from the LogPath in DSRegistry, the MSI name and a suffix from
            // FrameworkTraceHelper; Execute reads it once while composing the command line.
            get { return string.Format(@"{0}\\InstallMsi-{1}-{2}.log", DSRegistry.GetRegistry().Path.LogPath, MsiFileName, Diagnostics.FrameworkTraceHelper.GetTimeStampSuffix()); }
        }

        private string RollbackLogFile
        {
            // Read only when RollBack composes the uninstall command line, so its suffix is taken
            // at rollback time.
            get { return string.Format(@"{0}\RollbackMsi-{1}-{2}.log", DSRegistry.GetRegistry().Path.LogPath, MsiFileName, Diagnostics.FrameworkTraceHelper.GetTimeStampSuffix()); }
        }

        /// <summary>
        /// Verify prerequisites are met
        /// </summary>
        public override void CheckPrerequisites(IDictionary<string, object> propertyBag)
        {
            // Resource file should be bundled along with the MSI
            Trace.WriteLine(string.Format("[InstallMsiStep::Prerequisites] Check '{0}'", FullMsiPath));
            if (!File.Exists(FullMsiPath))
            {
                // FileNotFoundException gets the path both as its message and as its FileName.
                throw new FileNotFoundException(FullMsiPath, FullMsiPath);
            }

            // Installer and MsiInfo are assigned only here; Execute and RollBack dereference them,
            // so this method has to run before either.
            Installer = WindowsInstallerFactory.Create();
            MsiInfo = Installer.GetMsiInfo(FullMsiPath);
            // A missing IsUpgrade entry defaults to false, meaning a fresh install; the stored
            // value is unboxed to bool.
            IsUpgrade = (bool)propertyBag.GetValueOrDefault("IsUpgrade", false);

            // Ensure that the license and upgrade msi's are not already installed
            if (Installer.IsInstalled(MsiInfo.UpgradeCode))
            {
                // An already-installed product, matched by upgrade code rather than by file, is
                // only an error outside an upgrade.
                if (!IsUpgrade)
                {
                    Trace.WriteLine(string.Format("[InstallMsiStep::Prerequisites] Already installed and not part of upgrade, '{0}'", FullMsiPath));
                    throw new MsiAlreadyInstalledException
                    {
                        MsiFile = MsiFile
                    };
                }

                // Acceptable to have the MSI installed if validating for an upgrade
                Trace.WriteLine(string.Format("[InstallMsiStep::Prerequisites] Already installed, but part of upgrade, '{0}'", FullMsiPath));
            }
            else
            {
                Trace.WriteLine(string.Format("[InstallMsiStep::Prerequisites] Msi not installed, Upgrade={0}", IsUpgrade));
            }
        }

        /// <summary>
        /// Execute installation
        /// </summary>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("[InstallMsiStep::Install] starts");

            if (!File.Exists(FullMsiPath))
            {
                 throw new FileNotFoundException(FullMsiPath, FullMsiPath);
            }

            // msiexec switches: /i installs, /quiet and /qn suppress UI, /lv* writes a verbose
            // log, and REBOOT=ReallySuppress prevents a restart. INSTALLDIR targets DeployFolder,
            // and ARPSYSTEMCOMPONENT is 1 when HideArpEntry is set, hiding the product from
            // Add/Remove Programs.
            var argumentsToExec = String.Format(@"/i ""{0}"" /quiet /qn /lv* ""{1}"" REBOOT=ReallySuppress MSICLIENTUSESEXTERNALUI=1 INSTALLDIR=""{2}"" ARPSYSTEMCOMPONENT={3}",
                                        FullMsiPath, InstallLogFile, DeployFolder, HideArpEntry ? 1 : 0);
            Trace.WriteLine(string.Format("[InstallMsiStep::Install] msiexec command line'{0}'", argumentsToExec));

            // The installation state is queried again rather than reusing the prerequisite result.
            var isInstalled = Installer.IsInstalled(MsiInfo.UpgradeCode);
            if (IsUpgrade)
            {
                // When upgrading, should always install the MSI's upgrading to, in case they are not already present
                // Provided that the incoming version is greater/ newer than the installed version
                if (!isInstalled)
                {
                    Trace.WriteLine(string.Format("[InstallMsiStep::Install] MSI {0} not installed", MsiFileName));
                    DeferInstall(argumentsToExec);
                }
                else
                {
                    var incomingMsiInfo = Installer.GetMsiInfo(FullMsiPath);
                    // Takes the first installed product with the incoming upgrade code as the
                    // version to compare against.
                    var installedMsiInfo = Installer.GetInstalledInfo(incomingMsiInfo.UpgradeCode).First();

                    // An equal or lower incoming version is skipped without error, and
                    // InstalledHere stays false, so RollBack leaves this MSI alone. Example: with
                    // 2.1 installed, incoming 2.0 is skipped and incoming 2.2 is deferred.
                    if (incomingMsiInfo.Version <= installedMsiInfo.Version)
                    {
                        Trace.WriteLine(string.Format(@"[InstallMsiStep::Install] Installed version greater than or same as incoming {0} - {1} for MSI {2}",
                                                      installedMsiInfo.Version, incomingMsiInfo.Version, MsiFileName));
                    }
                    else
                    {
                        Trace.WriteLine(string.Format(@"[InstallMsiStep::Install] Incoming version higher than installed {0} - {1} for MSI {2}",
                                                      incomingMsiInfo.Version, installedMsiInfo.Version, MsiFileName));
                        DeferInstall(argumentsToExec);
                    }
                }
            }
            else
            {
                // Repeats the prerequisite check, so a non-upgrade run does not install over an
                // existing product.
                if (isInstalled)
                {
                    throw new MsiAlreadyInstalledException
                    {
                        MsiFile = MsiFile
                    };
                }

                var startInfo = new ProcessStartInfo("msiexec.exe", argumentsToExec)
                {
                    CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden
                };

                Trace.WriteLine("[InstallMsiStep::Install] Executing msi now");
                var process = Process.Start(startInfo);
                // Blocks until msiexec exits, so the exit code can be checked before the step
                // reports success.
                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    // The exit code is stored as text; setting ErrorCode makes the exception
                    // message include it.
                    throw new MsiInstallFailedException
                    {
                        MsiFile = MsiFile, ErrorCode = process.ExitCode.ToString()
                    };
                }
                // Set only after a zero exit code, so a failed install is not uninstalled by
                // RollBack.
                InstalledHere = true;
            }

            Trace.WriteLine("InstallMsiStep:Install ends");
        }

        /// <summary>
        /// Records the msiexec install arguments in the registry instead of running msiexec. They
        /// go under the UpgradeMsiActions subkey of the platform key, one value per MSI name.
        /// </summary>
        private void DeferInstall(string commandLineArgs)
        {
            Trace.WriteLine("[InstallMsiStep::Install] Deferring MSI execution as in upgrade mode");
            using (var platformKey = StoreFrontRegistry.GetPlatformKey(true))
            {
                RegistryKey msiKey;
                // The subkey is created on first use and opened for writing afterwards; a null
                // result from either call is turned into an exception.
                if (!platformKey.GetSubKeyNames().Contains("UpgradeMsiActions"))
                {
                    Trace.WriteLine("[InstallMsiStep::Install] Creating registry deferred MSI actions key");
                    msiKey = platformKey.CreateSubKey("UpgradeMsiActions");
                }
                else
                {
                    msiKey = platformKey.OpenSubKey("UpgradeMsiActions", true);
                }

                if (msiKey == null)
                {
                    Trace.WriteLine("[InstallMsiStep::Install] Deferred MSI actions registry key not found");
                    throw new NullReferenceException(string.Format(Properties.FrameworkStepsResources.MsiInstallCreateUpgradeActionExceptionFormat, FullMsiPath));
                }

                Trace.WriteLine(string.Format(@"[InstallMsiStep::Install] Creating deferred MSI action value {0} - '{1}'", MsiFileName, commandLineArgs));
                // The value name is MsiFileName, so a second deferral of an MSI with the same name
                // overwrites the earlier command line.
                msiKey.SetValue(MsiFileName, commandLineArgs, RegistryValueKind.String);
                msiKey.Close();

                // The deploy folder is created here because no installer runs on this path;
                // RollBack removes it again only if it is still empty.
                if (!Directory.Exists(DeployFolder))
                {
                    Trace.WriteLine(string.Format(@"[InstallMsiStep::Install] Creating deploy folder '{0}'", DeployFolder));
                    Directory.CreateDirectory(DeployFolder);
                }
            }

            // Marks the deferral so that RollBack deletes the registry value.
            InstalledHere = true;
        }

        /// <summary>
        /// Roll back installation
        /// </summary>
        public override void RollBack()
        {
            Trace.WriteLine("[InstallMsiStep::RollBack] starts");
            // Nothing is undone unless this step itself installed or deferred the MSI.
            if (InstalledHere)
            {
                // IsUpgrade picks the undo path that matches what Execute did: delete the deferred
                // registry value, or uninstall with msiexec.
                if (IsUpgrade)
                {
                    Trace.WriteLine("[InstallMsiStep::RollBack] Deferred MSI execution as in upgrade mode");
                    using (var platformKey = StoreFrontRegistry.GetPlatformKey(false))
                    {
                        if (!platformKey.GetSubKeyNames().Contains("UpgradeMsiActions"))
                        {
                            Trace.WriteLine("[InstallMsiStep::RollBack] No registry deferred MSI actions key, nothing to do");
                        }
                        else
                        {
                            var msiKey = platformKey.OpenSubKey("UpgradeMsiActions", true);

                            if (msiKey == null)
                            {
                                Trace.WriteLine("[InstallMsiStep::RollBack] Deferred MSI actions registry key not found, nothing to do");
                            }
                            else
                            {
                                Trace.WriteLine(string.Format("[InstallMsiStep::RollBack] Removing deferred MSI action value {0}", MsiFileName));
                                msiKey.DeleteValue(MsiFileName);
                                msiKey.Close();

                                // The folder is deleted only when it holds no files and no
                                // subdirectories, so content placed there by others survives.
                                if(Directory.Exists(DeployFolder) && Directory.GetDirectories(DeployFolder).Length == 0 && Directory.GetFiles(DeployFolder).Length == 0)
                                {
                                    Trace.WriteLine(string.Format(@"[InstallMsiStep::Rollback] Removing empty deploy folder '{0}'", DeployFolder));
                                    Directory.Delete(DeployFolder);
                                }
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Uninstall runs only if a product with the same upgrade code is still
                        // installed; /x removes it using the same MSI file.
                        if (Installer.IsInstalled(MsiInfo.UpgradeCode))
                        {
                            var argumentsToExec = String.Format(@"/x ""{0}"" /quiet /qn /lv* ""{1}"" REBOOT=ReallySuppress MSICLIENTUSESEXTERNALUI=1", FullMsiPath, RollbackLogFile);
                            var startInfo = new ProcessStartInfo("msiexec.exe", argumentsToExec)
                            {
                                CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden
                            };

                            Trace.WriteLine(string.Format("[InstallMsiStep::RollBack] msiexec command line'{0}'", argumentsToExec));
                            var process = Process.Start(startInfo);
                            process.WaitForExit();

                            if (process.ExitCode != 0)
                            {
                                // This exception is caught by the handler below and only traced,
                                // so a failed uninstall does not stop the rollback.
                                throw new MsiUninstallFailedException
                                {
                                    MsiFile = MsiFile, ErrorCode = process.ExitCode.ToString()
                                };
                            }
                        }
                        else
                        {
                            Trace.WriteLine(string.Format("[InstallMsiStep::RollBack] MSI not installed '{0}'", FullMsiPath));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure here, from the installer query, the process start or the
                        // exit-code check, is traced and not rethrown.
                        Trace.WriteLine(string.Format("Rollback of MSI install failed: {0}", ex));
                    }
                }
            }

            Trace.WriteLine("InstallMsiStep:RollBack ends");
        }
    }
}
