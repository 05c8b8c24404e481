/*
 * Appends .txt, .log, .xml, .json and .svclog files onto the bundle's merged text file, each
 * preceded by a line naming the source; the extension test ignores case. It takes none of the .csv
 * files that CsvMerger takes, so when both mergers are tried a file lands in at most one merged
 * file. Content is read in its detected encoding and appended as UTF-8, and errors are logged with
 * an empty string returned either way.
 */
using ScoutUtil.Utils.Common;
using System;
using System.IO;
using System.Text;

namespace ScoutUtil.Utils.DataMasking.Mergers
{
    public class PlainTextMerger : MergerBase
    {
        protected override bool acceptFile(string path)
        {
            return path.ToLower().EndsWith(".txt") || path.ToLower().EndsWith(".log") || path.ToLower().EndsWith(".xml") || path.ToLower().EndsWith(".json") || path.ToLower().EndsWith(".svclog");
        }

        protected override string merge(string sourcePath, DataContext context)
        {
            try
            {
                var mergedPath = context.Bundle.MergedTxtPath;

                Encoding preEncoding = Util.GetFileEncoding(sourcePath);
                var lines = File.ReadAllLines(sourcePath, preEncoding);

                var concatString = string.Format("The content below is from: {0}\n", Path.GetFileName(sourcePath));
                File.AppendAllText(mergedPath, concatString, Encoding.UTF8);
                File.AppendAllLines(mergedPath, lines, Encoding.UTF8);
                Logging.Info($"Merge all txt, log, xml, json files to {mergedPath}");
                return string.Empty;
            }
            catch (Exception exception)
            {
                Logging.Error($"Merge file failed with exception" + exception.Message);
            }
            return string.Empty;
        }
    }
}
