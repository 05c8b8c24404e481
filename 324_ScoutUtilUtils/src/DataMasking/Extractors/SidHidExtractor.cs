/*
 * Scans every CSV under the directory for security identifiers and hardware ids. The header row
 * decides which columns are read: names containing "sid" but not "processid", and names containing
 * "hardwareid". Each data row then sends those cells to AddSID or AddHID, and hardware id values
 * on blackList are skipped. The column lists are instance fields rebuilt for each file, so calls
 * on one instance must not run at the same time.
 */
using Microsoft.VisualBasic.FileIO;
using ScoutUtil.Utils.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScoutUtil.Utils.DataMasking.Extractors
{
  public class SidHidExtractor : ExtractorBase
  {
    private List<int> sidColumn;
    private List<int> hidColumn;
    private readonly List<string> blackList = new List<string>(new string[]
    {   "internalname", //FAC
        "brokeragent.exe" //FAS
    });

    public SidHidExtractor()
      : base()
    {
      supportedFileNames.Add("*.csv");
    }

    protected override void extract(string fileName, string file, DataContext context)
    {
      Logging.Info("Searching for HardwareIds and SIDs in " + file);

      // check csv file
      if (!file.ToLower().EndsWith(".csv"))
        return;


      extractSidHid(file, context);
    }

    // extract column header
    private void extractHeader(string[] fields)
    {
      for (int i = 0; i < fields.Length; i++)
      {
        // "ProcessId" contains "sid" inside "processid", so it would be matched without the second
        // test. "UserSid" is kept.
        if (fields[i].IndexOf("sid", StringComparison.OrdinalIgnoreCase) >= 0 &&
            fields[i].IndexOf("processid", StringComparison.OrdinalIgnoreCase) < 0)
          sidColumn.Add(i);
        if (fields[i].IndexOf("hardwareid", StringComparison.OrdinalIgnoreCase) >= 0)
          hidColumn.Add(i);
      }
    }

    // extract sid and hid from column
    private void extractSidHidColumn(string[] fields, DataContext context)
    {
      // A row shorter than a recorded index throws; the catch in extractSidHid then ends the rest
      // of that file.
      foreach (int index in sidColumn)
      {
        context.AddSID(fields[index], true);
      }

      foreach (int index in hidColumn)
      {
        // The value is lowercased before lookup, so the lowercase list entries match any letter
        // case.
        if (!blackList.Contains(fields[index].ToString().ToLower()))
        {
          context.AddHID(fields[index], true);
        }
      }
    }

    private void extractSidHid(string file, DataContext context)
    {
      try
      {
        using (TextFieldParser csvParser = new TextFieldParser(file))
        {
          csvParser.HasFieldsEnclosedInQuotes = true;
          csvParser.SetDelimiters(new string[] { "," });

          // The lists are reset here so that column indices from a previous file never carry over.
          sidColumn = new List<int>();
          hidColumn = new List<int>();

          var fields = csvParser.ReadFields();
          // read first line, where it contains headers
          if (fields == null || fields.Length < 1)
            return;
          extractHeader(fields);

          // Files with no matching header columns are closed without reading their rows.
          if (sidColumn.Count == 0 && hidColumn.Count == 0)
            return;
          while (!csvParser.EndOfData)
          {
            fields = csvParser.ReadFields();
            if (fields == null || fields.Length < 1)
              continue;
            extractSidHidColumn(fields, context);
          }
        }
      }
      catch (Exception innerException)//IMPORTANT: this should never occur, no need to report error
      {
        // Logged at Info level; processing moves on to the next file.
        Logging.Info("Fail to find sid and hid with exception: " + innerException.Message);
      }
    }
  }
}
