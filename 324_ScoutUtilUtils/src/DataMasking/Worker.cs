/*
 * Runs the masking pipeline over an extracted bundle. Mask either turns command-line arguments
 * into a DataContext or takes a ready one. Once context.Init succeeds, it masks file contents in
 * place with the parsers, then renames files and folders and rewrites the recorded zip folder
 * paths. It then optionally merges everything into super files and compresses the result. Every
 * step reports failure as text: an empty string means success, and messages from later steps are
 * appended instead of stopping the run.
 */
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.DataMasking.Business;
using ScoutUtil.Utils.DataMasking.Mergers;
using ScoutUtil.Utils.DataMasking.Parsers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ScoutUtil.Utils.DataMasking
{
    public static class Worker
    {
        #region Private member
        private static List<ParserBase> parsers;
        private static List<MergerBase> mergers;
        #endregion

        #region Public property
        /// <summary>
        /// Built on first use with XmlParser and PlainTextParser, whose extension sets do not
        /// overlap, so each file is rewritten by at most one of them.
        /// </summary>
        public static List<ParserBase> Parsers
        {
            get
            {
                if (parsers == null)
                {
                    parsers = new List<ParserBase>();
                    Parsers.Add(new XmlParser());
                    Parsers.Add(new PlainTextParser());
                }
                return parsers;
            }
        }

        /// <summary>
        /// Built on first use with CsvMerger and PlainTextMerger: .csv files go to the merged CSV
        /// file and the text types go to the merged text file.
        /// </summary>
        public static List<MergerBase> Mergers
        {
            get
            {
                if (mergers == null)
                {
                    mergers = new List<MergerBase>();
                    mergers.Add(new CsvMerger());
                    mergers.Add(new PlainTextMerger());
                }
                return mergers;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The command-line entry point, which returns an error text or, on success, whatever
        /// SaveBundle returns for the output path.
        /// </summary>
        public static string Mask(string[] args)
        {    
            Arguments arguments = null;
            try
            {
                Logging.Info($"Parsing arguments: {string.Join(", ", args)}");
                arguments = Arguments.Parse(args);
                Logging.Info("Parsing arguments - Done ");
            }
            catch (Exception exception)
            {
                return $"Parsing arguments failed with exception: {exception.Message}";
            }

            // A null result from Arguments.Parse is rejected before a context is built.
            if (arguments == null)
            {
                return "Invalid Arguments!";
            }

            var context = new DataContext(arguments, null);
            // Saving runs only when masking returned an empty string. For example, output
            // directory D:\out with zip C:\in\bundle.zip saves to D:\out\bundle.zip.
            var error = Mask(context);
            // The results are saved into the output directory, named after the source zip.
            return error != string.Empty ? error
                : context.Bundle.SaveBundle(Path.Combine(arguments.OutputDirectory, Path.GetFileName(arguments.ZipFilePath)));
        }

        /// <summary>
        /// The order of steps matters. Contents are masked while files still have their extracted
        /// names, and renaming then changes those names. Merging lists the files again after
        /// renaming and so reads masked text, and packing comes last.
        /// </summary>
        public static string Mask(DataContext context)
        {
            try
            {
                Logging.Info("Start masking logs");
                

                // Apart from exceptions, a failed Init is the only error that ends the run early.
                // Later steps run even after earlier ones have reported messages.
                string errorMessage = context.Init();
                if (errorMessage != string.Empty)
                {
                    return errorMessage;
                }
                // Progress moves forward once after each of the first four stages; packing adds
                // none here.
                context.IncreaseProgress();

                errorMessage = parseFiles(context);
                context.IncreaseProgress();

                errorMessage += parsePaths(context);
                context.IncreaseProgress();

                errorMessage += mergeToSupperFile(context);
                context.IncreaseProgress();

                errorMessage += packFiles(context);
                Logging.Info("Created zip files - Done");                   

                Logging.Info("Masking logs - Done");
                return errorMessage;
            }
            catch (Exception exception)
            {
                return $"Masking failed with exception: {exception.Message}";
            }
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Every extracted file is offered to every parser with a null target, so accepted files
        /// are overwritten in place, and files that no parser accepts stay untouched.
        /// </summary>
        private static string parseFiles(DataContext context)
        {
            try
            {                
                var files = context.Bundle.GetExtractedFiles(context.Arguments.ParseEventLogs);
                var builder = new StringBuilder();

                Logging.Info($"Attemping replace in all files");
                for (int i = 0; i < files.Length; i++)
                {
                    var file = files[i];

                    Logging.Info($"File [{i + 1}/{files.Length}] Attempting replace with current info: {file}");                   
                    foreach (ParserBase parser in Parsers)
                    {
                        var info = parser.Parse(file, null, context);
                        // Collects one line for each non-empty message, such as a parser's
                        // exception text.
                        if (info != string.Empty)
                        {
                            builder.AppendLine(info);
                        }
                    }
                }
                                
                Logging.Info("Attempted replace - Done");
                return builder.ToString();
            }
            catch (Exception ex)
            {
                return $"Masking failed with exception: {ex.Message}";
            }
        }

        /// <summary>
        /// Masks file names, folder names and zip paths in that order. The first exception skips
        /// the remaining steps and is returned as the message.
        /// </summary>
        private static string parsePaths(DataContext context)
        {
            try
            {
                parseFileNames(context);
                parseFolderNames(context);
                parseZipPaths(context);
            }
            catch (Exception ex)
            {
                return $"Parsing path failed with exception: {ex.Message}";
            }
            return string.Empty;
        }

        /// <summary>
        /// Only the name without its extension is masked: with server01 mapped to machine0001,
        /// server01.log becomes machine0001.log in the same folder.
        /// </summary>
        private static void parseFileNames(DataContext context)
        {            
            Logging.Info("Attempting replace file names");
            var files = context.Bundle.GetExtractedFiles(context.Arguments.ParseEventLogs);
            foreach (string file in files)
            {
                var originalFileName = Path.GetFileNameWithoutExtension(file);
                if (context.Contains(originalFileName))
                {
                    var newFileName = context.Replace(Path.GetFileNameWithoutExtension(file));

                    var targetFilePath = Path.Combine(Path.GetDirectoryName(file), newFileName + Path.GetExtension(file));
                    Logging.Info($"Replace file name from {originalFileName} to {newFileName}");
                    // File.Move throws if a file with the new name already exists, which ends
                    // parsePaths.
                    File.Move(file, targetFilePath);
                }
            }
            Logging.Info("Attempted replace file names - Done");
        }

        private static void parseFolderNames(DataContext context)
        {
            Logging.Info("Attempting replace directory names");
          
            // After sorting then reversing, each child path, which starts with its parent's path,
            // comes before that parent. So C:\T\a\b is renamed before C:\T\a, and the stored child
            // paths stay valid.
            var directories = Directory.GetDirectories(context.Bundle.TempDirectory, "*", SearchOption.AllDirectories);
            Array.Sort(directories);
            Array.Reverse(directories);
            foreach (string directory in directories)
            {
                var originalDirectoryName = (new DirectoryInfo(directory)).Name;
                var parentDirectory = Path.GetDirectoryName(directory);

                // Only the last path segment is masked, and the folder stays under its current
                // parent.
                if (context.Contains(originalDirectoryName))
                {
                    var replacedDirectoryName = context.Replace(originalDirectoryName);
                    var targetDirectoryPath = Path.Combine(parentDirectory, replacedDirectoryName);
                    Logging.Info($"Replace directory name from {directory} to {targetDirectoryPath}");
                    Directory.Move(directory, targetDirectoryPath);
                }
            }
            Logging.Info("Attempted replace directory names - Done");
        }

        private static void parseZipPaths(DataContext context)
        {
            Logging.Info("Attempting replace zip paths");

            // Rewrites only the in-memory list and touches no files. Each entry loses its
            // TempDirectory prefix, and every backslash-separated segment that contains a target
            // is masked.
            for (int i = 0; i < context.Bundle.ExtractedZipFolderList.Count; i++)
            {
                // Each entry must start with TempDirectory. For example, TempDirectory C:\T\ with
                // entry C:\T\server01\logs gives server01\logs, then machine0001\logs if server01
                // maps to machine0001.
                string zipFolderPath = context.Bundle.ExtractedZipFolderList[i].Substring(context.Bundle.TempDirectory.Length);
                var folderList = zipFolderPath.Split('\\');
                for (int j = 0; j < folderList.Length; j++)
                {
                    if (context.Contains(folderList[j]))
                    {
                        var tmpPath = context.Replace(folderList[j]);
                        // string.Replace swaps every occurrence of the segment's text in the whole
                        // relative path, not only inside that segment.
                        zipFolderPath = zipFolderPath.Replace(folderList[j], tmpPath);
                    }
                }
                context.Bundle.ExtractedZipFolderList[i] = zipFolderPath;
            }
            

            
            Logging.Info("Attempted replace zip paths - Done");
        }
        
        /// <summary>
        /// Runs only when the context asks for it. Files are listed again so renamed names are
        /// picked up, and each file is offered to both mergers, which choose by extension.
        /// </summary>
        private static string mergeToSupperFile(DataContext context)
        {
            try
            {
                if (context.MergeToSuperFile)
                {
                    Logging.Info("Attempting merge to big files");
                    var files = context.Bundle.GetExtractedFiles(context.Arguments.ParseEventLogs);
                    var builder = new StringBuilder();

                    foreach (var file in files)
                    {
                        foreach (MergerBase merger in Mergers)
                        {
                            var info = merger.Merge(file, context);
                            if (info != string.Empty)
                            {
                                builder.AppendLine(info);
                            }
                        }

                    }
                    Logging.Info("Attempted merge to big files - Done");
                    return builder.ToString();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return $"Merging to supper file failed with exception: {ex.Message}";
            }
        }

        /// <summary>
        /// Returns the result of Compress directly, and an exception becomes a message instead.
        /// </summary>
        private static string packFiles(DataContext context)
        {
            try
            {
                Logging.Info("Creating new zip");               
                return context.Bundle.Compress();
            }
            catch (Exception ex)
            {
                return $"Packing files failed with expcetion: {ex.Message}";
            }
        }
        #endregion Private methods
    }
}
