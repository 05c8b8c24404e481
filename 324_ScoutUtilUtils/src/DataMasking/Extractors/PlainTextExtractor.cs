using ScoutUtil.Utils.Common;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace ScoutUtil.Utils.DataMasking.Extractors
{
  /// <summary>
  /// Scans text and log files line by line for IPv4 addresses and SIDs, and hands them to the
  /// IP and SID collectors, which check each value's format.
  /// </summary>
  public class PlainTextExtractor : ExtractorBase
  {
    private static readonly Regex ipPattern = new Regex(@"\b(?:\d{1,3}\.){3}\d{1,3}\b");
    private static readonly Regex sidPattern = new Regex(@"\bS-\d-\d+(?:-\d+){1,15}\b", RegexOptions.IgnoreCase);

    public PlainTextExtractor()
      : base()
    {
      supportedFileNames.Add("*.txt");
      supportedFileNames.Add("*.log");
    }

    protected override void extract(string fileName, string file, DataContext context)
    {
      try
      {
        foreach (var line in File.ReadLines(file, Util.GetFileEncoding(file)))
        {
          foreach (Match match in ipPattern.Matches(line))
            context.AddIPAddress(match.Value, true);
          foreach (Match match in sidPattern.Matches(line))
            context.AddSID(match.Value, true);
        }
      }
      catch (Exception ex)
      {
        Logging.Error("Failed to search text with exception " + ex.Message);
      }
    }
  }
}
