/*
 * Copies every file under a fixed CDF folder in %ProgramData% into the package under
 * "crash_dumps\CDF", keeping the folder tree. Collect journals start and end messages and logs any
 * exception instead of throwing. AddDirectory does the recursive walk and writes files in parallel
 * when context.isParallel is set.
 */
namespace Telemetry.Collection
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading.Tasks;
    using System.Runtime.InteropServices;

    [Export(typeof(ICollector))]
    public class CrashReportCollector: ICollector
    {
        [DllImport("advapi32.dll", EntryPoint = "RevertToSelf", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool RevertToSelf();

        /// <summary>
        /// Mirrors directoryPath into zipPath: first its files, then each subfolder recursively
        /// with the subfolder name appended. For example, CDF\sub\a.dmp becomes
        /// crash_dumps\CDF\sub\a.dmp. A missing directory adds nothing and raises no error.
        /// </summary>
        private void AddDirectory(string directoryPath, string zipPath, IPackageWriter packageWriter, bool isParallel)
        {
            if (Directory.Exists(directoryPath))
            {
                if (isParallel)
                {
                    // Only the files of one folder are written concurrently; subfolders are still
                    // visited one after another in the loop below.
                    Parallel.ForEach(Directory.GetFiles(directoryPath), filename =>
                        {
                            using (FileStream fs = File.OpenRead(filename))
                            {
                                fs.Seek(0, SeekOrigin.Begin);
                                packageWriter.WritePackage(Path.Combine(zipPath, Path.GetFileName(filename)), fs);
                            }
                        });
                }
                else
                {
                    foreach (string filename in Directory.GetFiles(directoryPath))
                    {
                        using (FileStream fs = File.OpenRead(filename))
                        {
                            fs.Seek(0, SeekOrigin.Begin);
                            packageWriter.WritePackage(Path.Combine(zipPath, Path.GetFileName(filename)), fs);
                        }
                    }
                }

                foreach (string childDirectory in Directory.GetDirectories(directoryPath))
                {
                    this.AddDirectory(childDirectory, Path.Combine(zipPath, Path.GetFileName(childDirectory)), packageWriter, isParallel);
                }
            }
        }

        public string CollectorID
        {
            get { return "crashreport"; }
        }

        public string ZipEntryName
        {
            get { return "crash_dumps"; }
        }

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            context.Journal.AddMessage("Crash dumps", "Beginning crash dump collection.");
            try
            {
                string targetPath = Environment.ExpandEnvironmentVariables("%ProgramData%\\Obrotro\\CDF");
                // A failure such as a file that cannot be opened ends the collection. Files
                // already written stay in the package, and the exception text goes to the journal
                // before the completion message.
                this.AddDirectory(targetPath, ZipEntryName + "\\CDF", packageWriter, context.isParallel);
            }
            catch (Exception messupI)
            {
                context.Journal.AddMessage("Crash dumps", "An exception occurred while collecting crash dumps: {0}", messupI.ToString());
            }
            context.Journal.AddMessage("Crash dumps", "Crash dump collection completed.");
        }
    }
}
