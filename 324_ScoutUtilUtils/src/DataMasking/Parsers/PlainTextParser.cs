/*
 * Masks text files line by line: each line of a .txt, .log, .csv, .json or .svclog file goes
 * through the context's Replace, and the result is written as UTF-8 without a byte order mark. XML
 * is left to XmlParser, so the two parsers never both handle one file.
 */
using System;
using System.IO;
using System.Text;

namespace ScoutUtil.Utils.DataMasking.Parsers
{
    public class PlainTextParser : ParserBase
    {
        protected override bool acceptFile(string path)
        {
            path = path.ToLower();
            return path.EndsWith(".txt") || path.EndsWith(".log") || path.EndsWith(".csv") || path.EndsWith(".json") || path.EndsWith(".svclog");
        }

        protected override string parse(string sourcePath, string targetPath, DataContext context)
        {
            try
            {
                Encoding preEncoding = Util.GetFileEncoding(sourcePath);
                var lines = File.ReadAllLines(sourcePath, preEncoding);
                StringBuilder builder = new StringBuilder();
                foreach (var line in lines)
                {
                    builder.AppendLine(context.Replace(line));
                }

                UTF8Encoding utf8WithoutBom = new UTF8Encoding(false);
                // AppendLine leaves a line break after the last line and the trims drop it, so
                // lines a and b are written as a, a line break, then b with nothing after it.
                File.WriteAllText(targetPath, builder.ToString().TrimEnd('\n').TrimEnd('\r'), utf8WithoutBom);

                return string.Empty;
            }
            catch (Exception ex)
            {
                return $"PlatinTextParser failed with exception: {ex.Message}";
            }
        }
    }
}
