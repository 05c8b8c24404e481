/*
 * Reads command-line flags into three path properties on a Program instance, then either packs a
 * folder into a zip archive or unpacks a zip archive into a folder. Each flag's value is taken
 * from the argument right after it. Giving both a target zip and a zip to extract returns -1;
 * otherwise the method returns 0.
 */
using System;
using System.IO.Compression;

namespace ConfigurationZipManager
{
    public class Program
    {
        const string ZipExtension = ".zip";
        const string EncryptedZipExtension = ".ctxzip";

        string ZipPath { get; set; }
        string FolderPath { get; set; }
        string ZipToExtractPath { get; set; }

        public static int Main(string[] args)
        {
            var program = new Program();

            var zipPos = Array.IndexOf(args, "-TargetZipPath");
            if (zipPos > -1)
            {
                // The pre-increment moves from the flag to its value slot: with args
                // {"-TargetZipPath","a.zip"}, index 0 becomes 1, and 2 > 1, so "a.zip" is read.
                if (args.Length > ++zipPos)
                {
                    program.ZipPath = args[zipPos];
                }
            }

            var folderPos = Array.IndexOf(args, "-Folder");
            if (folderPos > -1)
            {
                if (args.Length > ++folderPos)
                {
                    program.FolderPath = args[folderPos];
                }
                else
                {
                    Console.Error.WriteLine("No folder specified.");
                    return -1;
                }
            }

            var zipExtractPos = Array.IndexOf(args, "-ZipToExtract");
            if (zipExtractPos > -1)
            {
                if (args.Length > ++zipExtractPos)
                {
                    // ZipPath is parsed before this point, so this tells whether -TargetZipPath
                    // was already given.
                    if (string.IsNullOrEmpty(program.ZipPath))
                    {
                        program.ZipToExtractPath = args[zipExtractPos];

                        // EndsWith here is case-sensitive, so a path ending in ".ZIP" is rejected.
                        if (!program.ZipToExtractPath.EndsWith(ZipExtension))
                        {
                            Console.Error.WriteLine($"'-ZipToExtract' is not a zip file ({ZipExtension})");
                            return -1;
                        }
                    }
                    else
                    {
                        Console.Error.WriteLine("Cannot specify a location for a target zip file and a zip file to decrypt in the same call.");
                        return -1;
                    }
                }
            }

            // Creating a zip takes precedence over extracting; if neither path is set, nothing is
            // done and 0 is returned.
            if (!string.IsNullOrEmpty(program.ZipPath))
            {
                ZipFile.CreateFromDirectory(program.FolderPath, program.ZipPath);
            }
            else if (!string.IsNullOrEmpty(program.ZipToExtractPath))
            {
                ZipFile.ExtractToDirectory(program.ZipToExtractPath, program.FolderPath);
            }

            return 0;
        }
    }
}
