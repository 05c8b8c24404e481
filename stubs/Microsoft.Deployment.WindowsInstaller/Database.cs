// Stand-in for Microsoft.Deployment.WindowsInstaller's Database (Windows Installer's msi.dll is not
// here): opens a package read-only and answers single-value SELECTs. The tables are read by msiinfo,
// from Debian's msitools package, which must be installed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>How a package is opened; only reading is supported here.</summary>
    public enum DatabaseOpenMode
    {
        ReadOnly
    }

    /// <summary>A failure reported while reading a package.</summary>
    public class InstallerException : Exception
    {
        public InstallerException(string message) : base(message)
        {
        }
    }

    /// <summary>An installer package (.msi) opened read-only.</summary>
    public class Database : IDisposable
    {
        private static readonly Regex Select = new Regex(
            @"^\s*SELECT\s+`?(?<column>\w+)`?\s+FROM\s+`?(?<table>\w+)`?(\s+WHERE\s+`?(?<key>\w+)`?\s*=\s*'(?<value>[^']*)')?\s*$",
            RegexOptions.IgnoreCase);

        private readonly string filePath;
        private readonly Dictionary<string, string[][]> tables = new Dictionary<string, string[][]>();

        public Database(string filePath, DatabaseOpenMode mode)
        {
            if (!File.Exists(filePath))
            {
                throw new InstallerException("Cannot open the package: " + filePath);
            }

            this.filePath = filePath;
        }

        /// <summary>
        /// Runs "SELECT `Column` FROM `Table` [WHERE `Column` = 'value']" and gives the first match:
        /// a string (an int for an integer column), or null when no row matches or the value is empty.
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            var match = Select.Match(sql ?? string.Empty);
            if (!match.Success)
            {
                throw new InstallerException("Unsupported query: " + sql);
            }

            var rows = Table(match.Groups["table"].Value);
            int column = ColumnIndex(rows, match.Groups["column"].Value);
            int key = match.Groups["key"].Success ? ColumnIndex(rows, match.Groups["key"].Value) : -1;
            // Rows 0 to 2 are the column names, the column types and the table's keys.
            var row = rows.Skip(3).FirstOrDefault(r => key < 0 || r[key] == match.Groups["value"].Value);
            if (row == null || row[column].Length == 0)
            {
                return null;
            }

            return rows[1][column].StartsWith("i", StringComparison.OrdinalIgnoreCase) ? (object)int.Parse(row[column]) : row[column];
        }

        public void Dispose()
        {
            tables.Clear();
        }

        private static int ColumnIndex(string[][] rows, string name)
        {
            int index = Array.IndexOf(rows[0], name);
            if (index < 0)
            {
                throw new InstallerException("No column " + name);
            }

            return index;
        }

        /// <summary>The table as msiinfo exports it: tab-separated lines, three header lines first.</summary>
        private string[][] Table(string name)
        {
            string[][] rows;
            if (!tables.TryGetValue(name, out rows))
            {
                var start = new ProcessStartInfo("msiinfo", string.Format("export \"{0}\" {1}", filePath, name))
                {
                    UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true
                };
                using (var process = Process.Start(start))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    var text = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new InstallerException(string.Format("Cannot read table {0} of {1}: {2}", name, filePath, error.Result.Trim()));
                    }

                    rows = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('\t')).ToArray();
                }

                tables[name] = rows;
            }

            return rows;
        }
    }
}
