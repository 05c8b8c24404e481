using System;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Properties;

namespace Obrotro.DeliveryServices.Framework.Install.ZipPackage
{
    /// <summary>
    /// Class to extract the contents from a OPC compatible file, inspect the contents of that
    /// file (mainly the feature data) and produces the necessary info on a temporary directory to help the
    /// installation of the feature. The temporary directory is removed when this instance is disposed.
    /// </summary>
    public class Extractor : IDisposable
    {
        /// <summary>
        /// Creates an instance of the extractor class
        /// </summary>
        /// <param name="packageFilePath">The path where the OPC file is located</param>
        public Extractor(string packageFilePath)
        {
            if (String.IsNullOrEmpty(packageFilePath))
            {
                throw new ArgumentNullException("packageFilePath");
            }

            // Existence is checked here and again in ExtractAll, since the file can disappear
            // between construction and extraction.
            var file = new FileInfo(packageFilePath);
            if (!file.Exists)
            {
                throw new FileNotFoundException(string.Empty, packageFilePath);
            }

            PackageFile = file;
        }

        /// <summary>
        /// Property that returns the temporary directory where the contents of the 
        /// package will be extracted.
        /// </summary>
        public DirectoryInfo TemporaryDirectory { get; private set; }

        /// <summary>
        /// Package file associated with the installation
        /// </summary>
        public FileInfo PackageFile { get; private set; }


        /// <summary>
        /// Extracts the OPC contents and get the class information
        /// </summary>
        /// <returns>The <see cref="FeatureClass"/> containing the class information</returns>
        public FeatureClass ExtractFeatureClass()
        {
            // A fresh GUID-named folder under the features path keeps each extraction separate.
            // Each call replaces TemporaryDirectory, so Dispose removes only the folder of the
            // latest call.
            string tempFeatureRoot = Path.Combine(DSRegistry.GetRegistry().Path.FeaturesPath, Guid.NewGuid().ToString());
            TemporaryDirectory = new DirectoryInfo(tempFeatureRoot);
            // The folder must exist before ExtractAll, which throws DirectoryNotFoundException
            // otherwise.
            TemporaryDirectory.Create();

            ExtractAll();        

            string metadataFile = Path.Combine(TemporaryDirectory.FullName, DSPath.MetadataFile);
            // The metadata must sit at admin\MetaData.xml relative to the package root, or the
            // call fails here after extraction.
            if (!File.Exists(metadataFile))
            {
                throw new FileNotFoundException(Resources.MetadataFileNotFound, metadataFile);
            }

            Trace.WriteLine(String.Format("[Extractor.ExtractFeature] Metadata file: {0}", metadataFile));

            FeatureClass featureClass = null;
            using (var metadataStream = new FileStream(metadataFile, FileMode.Open, FileAccess.Read))
            {
                var metadata = FeatureMetadata.Read(metadataStream);
                // If Read returns null, the method returns null instead of throwing and only
                // traces it.
                if (metadata != null)
                {
                    featureClass = metadata.FeatureClass;
                }
            }

            if (featureClass != null)
            {
                Trace.WriteLine(String.Format("[Extractor.ExtractFeatureClass] Class information loaded for Feature: {0} ({1})", featureClass.Name, featureClass.Type));
            }
            else
            {
                Trace.WriteLine("[Extractor.ExtractFeatureClass] Class information was not loaded");
            }

            return featureClass;
        }

        /// <summary>
        /// Extracts all the parts inside the OPC package.
        /// </summary>
        private void ExtractAll()
        {
            Trace.WriteLine(String.Format("[Extractor.ExtractAll] Expanding from: {0} to: {1}", PackageFile.FullName,
                TemporaryDirectory.FullName));

            if (!PackageFile.Exists)
            {
                throw new FileNotFoundException(PackageFile.FullName);
            }

            if (!TemporaryDirectory.Exists)
            {
                throw new DirectoryNotFoundException(TemporaryDirectory.FullName);
            }
            
            string rootPath = Path.GetFullPath(TemporaryDirectory.FullName);
            // The trailing separator makes the prefix checks below match whole folder names. Root
            // C:\DS\Features\abc\ does not accept C:\DS\Features\abcd\x.dll.
            if (!rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                rootPath += Path.DirectorySeparatorChar;
            }

            using (var package = Package.Open(PackageFile.FullName, FileMode.Open, FileAccess.Read))
            {
                PackagePartCollection partCollection = package.GetParts();
                foreach (PackagePart part in partCollection)
                {
                    // Part URIs are escaped and rooted, e.g. /admin/My%20File.xml becomes
                    // /admin/My File.xml. Its directory part \admin begins with a separator, which
                    // the concatenation below relies on.
                    string uriPathFilename = Uri.UnescapeDataString(part.Uri.OriginalString);

                    // Get our target Directory
                    string outputDirectory = Path.GetFullPath(TemporaryDirectory.FullName + Path.GetDirectoryName(uriPathFilename));

                    string fileName = Path.GetFileName(uriPathFilename);
                    string outputFile = Path.GetFullPath(Path.Combine(outputDirectory, fileName));

                    // GetFullPath has already resolved any .. segments, so a part that lands
                    // outside the root stops the whole extraction. Files written before it stay
                    // until Dispose. Appending the separator lets the root folder itself pass the
                    // directory check.
                    if (!outputFile.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase) ||
                        !(outputDirectory + Path.DirectorySeparatorChar).StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException(String.Format("Package part '{0}' resolves outside of '{1}'", uriPathFilename, TemporaryDirectory.FullName));
                    }

                    if (!Directory.Exists(outputDirectory))
                    {
                        Directory.CreateDirectory(outputDirectory);
                    }

                    // FileMode.Create below replaces an existing file of the same path.
                    Trace.WriteLine(String.Format("[Extractor.ExtractAll] Extracting {0} to {1}", fileName, outputFile));

                    // Copy Part contents to file
                    using (var target = new FileStream(outputFile, FileMode.Create))
                    {
                        using (Stream source = part.GetStream(FileMode.Open, FileAccess.Read))
                        {
                            CopyStream(source, target);
                        }
                    }
                }
            }

            Trace.WriteLine("[Extractor.ExtractAll] Extraction completed");
        }

        /// <summary>
        /// Copies a stream to a destination.
        /// </summary>
        /// <param name="source">Input stream</param>
        /// <param name="target">Output stream</param>
        private static void CopyStream(Stream source, Stream target)
        {
            // 0x2000 is an 8192-byte buffer.
            const int bufSize = 0x2000;
            var buf = new byte[bufSize];
            int bytesRead;

            // Read returns 0 only at the end of the stream. A short read just writes fewer bytes.
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
            {
                target.Write(buf, 0, bytesRead);
            }
        }

        /// <summary>
        /// Disposes this instance. 
        /// </summary>
        public void Dispose()
        {
            if (TemporaryDirectory != null)
            {
                // Refresh is needed because DirectoryInfo caches Exists from its first query. The
                // recursive Delete removes everything extracted.
                TemporaryDirectory.Refresh();
                if (TemporaryDirectory.Exists)
                {
                    TemporaryDirectory.Delete(true);
                }
            }

            // Clearing the property makes a second Dispose do nothing.
            TemporaryDirectory = null;
        }
    }
}
