/*
 * Pulls values to mask out of a fixed set of CSV exports, each found by its exact file name. Each
 * file is read with TextFieldParser using quoted, comma-separated fields, and its first row is
 * kept as the header. Every later row goes to the handler registered for that file name in
 * delegateDict. Each handler picks fixed column indices and passes a cell to a DataContext add
 * method through addTarget. addTarget does so only when the cell is non-empty and the header at
 * the same index contains the expected word.
 */
using Microsoft.VisualBasic.FileIO;
using ScoutUtil.Utils.Common;
using System.Collections.Generic;
using System;

namespace ScoutUtil.Utils.DataMasking.Extractors
{
  public  class CsvExtractor : ExtractorBase
  {
    /// <summary>
    /// Matches the DataContext Add* methods that take a value and a flag; addTarget always passes
    /// true for the flag.
    /// </summary>
    public delegate void addTargetDel(string cell, bool checkFormat);
     protected delegate void ExtractLineDelegate(string[] cells, string[] csvHeader, DataContext context);

    /// <summary>
    /// Keys are exact file names; the constructor copies them into supportedFileNames, so the name
    /// passed back into extract is always one of these keys.
    /// </summary>
    protected Dictionary<string, ExtractLineDelegate> delegateDict = new Dictionary<string, ExtractLineDelegate>();
    protected char[] seperators = new Char[] { ',' };
    public CsvExtractor() : base()
    {

      delegateDict.Add("Site Info.csv", this.ExtractSiteInfoXd);
      delegateDict.Add("XDSite.csv", this.ExtractXdSite);
      delegateDict.Add("Delivery Groups.csv", this.ExtractDeliveryGroupXd);
      delegateDict.Add("Configured Delivery Agents.csv", this.ExtractConDeliveryAgentsXd);
      delegateDict.Add("Hypervisor Connections.csv", this.ExtractHypervisorXd);
      delegateDict.Add("Catalogs.csv", this.ExtractCatalogsXd);
      delegateDict.Add("Published Applications.csv", this.ExtractApplicationsXd);
      delegateDict.Add("Active HDX Sessions.csv", this.ExtractHdxSession);

      // The base class uses these keys as directory search patterns, so adding a handler here is
      // enough for its file to be found.
      foreach (string key in delegateDict.Keys)
      {
        supportedFileNames.Add(key);
      }
    }

    protected override void extract(string fileName, string file, DataContext context)
    {
      try
      {
        Logging.Info("Loading data from " + file);
        // A name missing from the dictionary would throw KeyNotFoundException, which the catch
        // below logs.
        ExtractLineDelegate del = delegateDict[fileName];
        using (TextFieldParser csvParser = new TextFieldParser(file))
        {
          csvParser.HasFieldsEnclosedInQuotes = true;
          csvParser.SetDelimiters(new string[] { "," });
          // The header row is read once and reused for every row, so handlers can check column
          // names by index.
          var cellsHeader = csvParser.ReadFields();
          // An empty file has no header and is skipped.
          if (cellsHeader == null || cellsHeader.Length < 1)
             return;

          //skip first line
          while (!csvParser.EndOfData)
          {
            var cells = csvParser.ReadFields();
            if (cells == null || cells.Length < 1)
              continue;
            del(cells, cellsHeader, context);
          }
        }
      }
      catch (Exception ex)
      {
        // A parse or indexing error ends only this file; values already added to the context from
        // earlier rows stay.
        Logging.Error("Failed to load data with exception " + ex.Message);
      }
    }

    public void ExtractCatalogsXd(string[] cells, string[] csvHeader, DataContext context)
    {

      // Requires at least 12 cells so that index 3 is present.
      if (cells.Length > 11)
      {
        //Name column
        addTarget(cells[3], csvHeader[3], "name", context.AddCatalog);

      }
    }

    public void ExtractSiteInfoXd(string[] cells, string[] csvHeader, DataContext context)
    {
      if (cells.Length > 17)
      {
        //Name column
        addTarget(cells[1], csvHeader[1], "name", context.AddServerDomain);
        // Columns 1 and 2 are both taken as server or domain names when their headers contain
        // "name".
        addTarget(cells[2], csvHeader[2], "name", context.AddServerDomain);
        addTarget(cells[3], csvHeader[3], "sid", context.AddSID);
      }
    }

    public void ExtractXdSite(string[] cells, string[] csvHeader, DataContext context)
    {
      // The row is skipped when column 6 contains "string[]" in any letter case.
      if (cells.Length > 17
         && !cells[6].ToString().ToLower().Contains("string[]"))
      {
        addTarget(cells[6], csvHeader[6], "name", context.AddServerDomain);
      }
    }

    /// <summary>
    /// Only the header is lowercased, so pattern must be given in lower case. For example, header
    /// "Machine Name" with pattern "name" calls func(text, true), while an empty cell never does.
    /// </summary>
    public void addTarget(string text, string header,  string pattern, addTargetDel func)
    {
      if (text != "" && header.ToLower().Contains(pattern))
      {
        func(text, true);
      }
    }

    public void ExtractHypervisorXd(string[] cells, string[] csvHeader, DataContext context)
    {
      if (cells.Length > 17)
      {
        //Name column
        addTarget(cells[8], csvHeader[8], "hypervisor", context.AddHypervisor);
        addTarget(cells[19], csvHeader[19], "name", context.AddUser);
      }
    }

    public void ExtractDeliveryGroupXd(string[] cells, string[] csvHeader, DataContext context)
    {
      if (cells.Length > 17)
      {
        addTarget(cells[2], csvHeader[2], "name", context.AddDeliveryGroup);
        addTarget(cells[3], csvHeader[3], "name", context.AddDeliveryGroup);
      }
    }

    public void ExtractConDeliveryAgentsXd(string[] cells, string[] csvHeader, DataContext context)
    {
      // Requires at least 78 cells; the highest index read below is 63.
      if (cells.Length > 77)
      {
        //Name column
        addTarget(cells[3], csvHeader[3], "name", context.AddServerDomain);
        addTarget(cells[4], csvHeader[4], "sid", context.AddSID);
        addTarget(cells[8], csvHeader[8], "name", context.AddDeliveryGroup);
        addTarget(cells[23], csvHeader[23], "name", context.AddServerDomain);
        addTarget(cells[42], csvHeader[42], "name", context.AddUserDomain);
        addTarget(cells[43], csvHeader[43], "sid", context.AddSID);
        addTarget(cells[47], csvHeader[47], "ip", context.AddIPAddress);
        // An "address" header is accepted here as an IP column, in addition to the "ip" columns.
        addTarget(cells[52], csvHeader[52], "address", context.AddIPAddress);
        addTarget(cells[61], csvHeader[61], "ip", context.AddIPAddress);
        addTarget(cells[32], csvHeader[32], "name", context.AddCatalog);
        addTarget(cells[29], csvHeader[29], "name", context.AddServer);
        addTarget(cells[51], csvHeader[51], "name", context.AddServer);
        addTarget(cells[60], csvHeader[60], "name", context.AddServerDomain);
        addTarget(cells[63], csvHeader[63], "user", context.AddUserDomain);
      }
    }

    public void ExtractHdxSession(string[] cells, string[] csvHeader, DataContext context)
    {
      // The first group reads indices up to 43 and needs at least 58 cells.
      if (cells.Length > 57)
      {
        addTarget(cells[8], csvHeader[8], "name", context.AddUserDomain);
        addTarget(cells[9], csvHeader[9], "sid", context.AddSID);
        addTarget(cells[12], csvHeader[12], "address", context.AddIPAddress);
        addTarget(cells[13], csvHeader[13], "name", context.AddServer);
        addTarget(cells[18], csvHeader[18], "ip", context.AddIPAddress);
        addTarget(cells[20], csvHeader[20], "name", context.AddServerDomain);
        addTarget(cells[21], csvHeader[21], "name", context.AddServerDomain);
        addTarget(cells[22], csvHeader[22], "name", context.AddDeliveryGroup);
        addTarget(cells[25], csvHeader[25], "sid", context.AddSID);
        addTarget(cells[33], csvHeader[33], "name", context.AddServer);
        addTarget(cells[34], csvHeader[34], "name", context.AddServer);
        addTarget(cells[35], csvHeader[35], "name", context.AddHypervisor);
        addTarget(cells[36], csvHeader[36], "ip", context.AddIPAddress);
        addTarget(cells[43], csvHeader[43], "name", context.AddServerDomain);
        // Columns 75 and 77 need a longer row and a longer header, so both lengths are checked
        // before those indices are read.
        if (cells.Length > 77 && csvHeader.Length > 77)
        {
          addTarget(cells[77], csvHeader[77], "sid", context.AddSID);
          addTarget(cells[75], csvHeader[75], "name", context.AddUser);
        }
      }
    }

    public void ExtractApplicationsXd(string[] cells, string[] csvHeader, DataContext context)
    {
      // Columns 1 to 3 match on "name"; column 15 matches on "executable".
      if (cells.Length > 27)
      { //Name column
        addTarget(cells[1], csvHeader[1], "name", context.AddApplication);
        addTarget(cells[2], csvHeader[2], "name", context.AddApplication);
        addTarget(cells[3], csvHeader[3], "name", context.AddApplication);
        addTarget(cells[15], csvHeader[15], "executable", context.AddApplication);
      }
    }
  }
}
