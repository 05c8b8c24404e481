/*
 * Appends each .csv file offered to it onto the bundle's single merged CSV file, with a line
 * naming the source file written first; the extension test ignores case. Lines are read in the
 * encoding detected for the source and written as UTF-8. Repeated calls keep appending, so the
 * merged order follows the call order. Failures are logged and still return an empty string.
 */
using ScoutUtil.Utils.Common;
using System;
using System.IO;
using System.Text;
namespace ScoutUtil.Utils.DataMasking.Mergers
{
    public class CsvMerger : MergerBase
    {
        protected override bool acceptFile(string path)
        {
            return path.ToLower().EndsWith(".csv");
        }

        protected override string merge(string sourcePath, DataContext context)
        {
            try
            {
                var mergedPath = context.Bundle.MergedCsvPath;

                Encoding preEncoding = Util.GetFileEncoding(sourcePath);
                var lines = File.ReadAllLines(sourcePath, preEncoding);

                var concatString = string.Format("The content below is from: {0}\n", Path.GetFileName(sourcePath));
                File.AppendAllText(mergedPath, concatString, Encoding.UTF8);
                File.AppendAllLines(mergedPath, lines, Encoding.UTF8);
                Logging.Info($"Merged all csv files to {mergedPath}");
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
