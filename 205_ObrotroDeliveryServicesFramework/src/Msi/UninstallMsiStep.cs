/*
 * Uninstalls an MSI package by running msiexec against the package file itself. CheckPrerequisites
 * requires that file to exist, because Execute reads its upgrade code through the Windows
 * installer wrapper to decide whether the product is installed at all. An installed product is
 * removed silently unless the property bag marks the run as an upgrade. A non-zero msiexec exit
 * code becomes MsiUninstallFailedException.
 */
using System;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Windows.Installer.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Msi
{
    // ReSharper disable once InconsistentNaming
    public class UninstallMsiStep : DeploymentStep
    {
        private string FullMsiPath { get; set; }
        private string MsiFileName { get; set; }
        private string MsiFile { get; set; }


        public UninstallMsiStep(string fullMsiPath)
        {
            if (string.IsNullOrEmpty(fullMsiPath))
            {
                throw new ArgumentOutOfRangeException("fullMsiPath");
            }
            FullMsiPath = fullMsiPath;
            // For C:\pkgs\App.msi this yields App, used in the log file name, and App.msi,
            // reported in the exception.
            MsiFileName = Path.GetFileNameWithoutExtension(FullMsiPath);
            MsiFile = Path.GetFileName(FullMsiPath);
        }

        /// <summary>
        /// Evaluated on every read, so each access builds a new name with a fresh timestamp suffix
        /// under the registry's log path.
        /// </summary>
        private string UninstallLogFile
        {
            get
            {
                return string.Format("{0}\\\\UninstallMsi-{1}-{2}.log",
                                    DSRegistry.GetRegistry().Path.LogPath,
                                    MsiFileName,
                                    FrameworkTraceHelper.GetTimeStampSuffix());
            }
        }

        public override void CheckPrerequisites()
        {
            Trace.WriteLine(string.Format("[UninstallMsiStep::Prerequisites] Check '{0}'", FullMsiPath));
            if (!File.Exists(FullMsiPath))
            {
                Trace.WriteLine(string.Format("[UninstallMsiStep::Prerequisites] Cannot uninstall, no MSI file from which to get the info, '{0}'", FullMsiPath));
                throw new FileNotFoundException(FullMsiPath, FullMsiPath);
            }
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("[UninstallMsiStep::Uninstall] starts");
            var msiInstaller = WindowsInstallerFactory.Create();
            var info = msiInstaller.GetMsiInfo(FullMsiPath);
            // Detection is keyed on the upgrade code read from the package, which is why the file
            // must still be present.
            var installed = msiInstaller.IsInstalled(info.UpgradeCode);

            if (installed)
            {
                bool isUpgrade = false;
                if (propertyBag != null)
                {
                    // A missing bag or missing key means a normal uninstall; a present value that
                    // is not a bool makes the cast throw InvalidCastException.
                    isUpgrade = (bool)propertyBag.GetValueOrDefault("IsUpgrade", false);
                }

                if (isUpgrade)
                {
                    Trace.WriteLine("[UninstallMsiStep::Uninstall] Skipping msi execution as in upgrade mode");
                }
                else
                {
                    // /x uninstalls, /quiet and /qn suppress all UI, /lv* writes a verbose log to
                    // UninstallLogFile, and REBOOT=ReallySuppress keeps msiexec from restarting
                    // the machine.
                    var uninstallCommand = string.Format("/x \"{0}\" /quiet /qn /lv* \"{1}\" REBOOT=ReallySuppress MSICLIENTUSESEXTERNALUI=1", FullMsiPath, UninstallLogFile);
                    
                    Trace.WriteLine(string.Format("[UninstallMsiStep::Uninstall] msiexec command line'{0}'", uninstallCommand));
                    // uninstall
                    var psi = new ProcessStartInfo("msiexec.exe", uninstallCommand)
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    Trace.WriteLine("[UninstallMsiStep::Uninstall] Executing msi now");
                    var process = Process.Start(psi);
                    // Blocks with no timeout until msiexec exits, so a hung uninstall hangs the
                    // step.
                    process.WaitForExit();
                    // Any non-zero code fails the step, and the code is carried as a string in
                    // ErrorCode.
                    if (process.ExitCode != 0)
                    {
                        throw new MsiUninstallFailedException()
                        {
                            MsiFile = MsiFile,
                            ErrorCode = process.ExitCode.ToString()
                        };
                    }
                }
            }
            else
            {
                Trace.WriteLine(string.Format("[UninstallMsiStep::Uninstall] msi already uninstalled '{0}'", FullMsiPath));
            }

            Trace.WriteLine("[UninstallMsiStep::Uninstall] ends");
        }
    }
}
