/*
 * Copies caller-supplied files listed in context.InputPaths into the package, one entry per file,
 * in parallel when context.isParallel is set. HaveDataAvailable reports data only when InputPaths
 * is non-null. Collect logs any exception to the journal instead of throwing it.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;

namespace Telemetry.Collection
{
    [Export(typeof(ICollector))]
    public class FileCollector : ICollector
    {
        public string ZipEntryName
        {
            get { throw new NotImplementedException(); }
        }

        public CompressionAction CompressionAction
        {
            get { return CompressionAction.CreateMultipleEntries; }
        }

        public bool HaveDataAvailable(PackageContext context)
        {
            if (context.InputPaths != null)
                return true;
            else
                return false;
        }

        public string CollectorID
        {
            get { return "file"; }
        }

        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            try
            {
                context.Journal.AddMessage("fileCollector", "Injecting the following files: " + context.InputPaths.ToString());

                if (context.isParallel)
                {
                    // Each index pairs InputPaths[index] with OutputPaths[index], so a non-null
                    // OutputPaths must be at least as long as InputPaths.
                    Parallel.For(0, context.InputPaths.Length, index =>
                        {
                            using (FileStream fileStream = File.OpenRead(context.InputPaths[index]))
                            {
                                fileStream.Seek(0, SeekOrigin.Begin);
                                string outputName = Path.GetFileName(context.InputPaths[index]);
                                // The entry name defaults to the bare file name, and a non-empty
                                // OutputPaths value replaces it. Example: "C:\logs\a.txt" with
                                // OutputPaths [""] is written as "a.txt", while with ["x/b.txt"]
                                // it is written as "x/b.txt".
                                if (context.OutputPaths != null && !string.IsNullOrEmpty(context.OutputPaths[index]))
                                {
                                    outputName = context.OutputPaths[index];
                                }
                                packageWriter.WritePackage(outputName, fileStream);
                            }
                        });
                }
                else
                {
                    for (int index = 0; index < context.InputPaths.Length; ++index)
                    {
                        // A file that cannot be opened throws out of the loop. Later files are
                        // then skipped and the completion message is not journaled, only the
                        // error.
                        using (FileStream fileStream = File.OpenRead(context.InputPaths[index]))
                        {
                            fileStream.Seek(0, SeekOrigin.Begin);
                            string outputName = Path.GetFileName(context.InputPaths[index]);
                            if (context.OutputPaths != null && !string.IsNullOrEmpty(context.OutputPaths[index]))
                            {
                                outputName = context.OutputPaths[index];
                            }
                            packageWriter.WritePackage(outputName, fileStream);
                        }
                    }
                }

                
                context.Journal.AddMessage("fileCollector", "Injecting completed.");
            }
            catch (Exception e)
            {
                context.Journal.AddMessage("fileCollector", "An Error occured while injecting file: " + e.ToString());
            }
        }
    }
}
