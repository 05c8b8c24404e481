using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Obrotro.Console.Common.Csv
{
	/// <summary>
	/// Class used to generate CSV files
	/// </summary>
	public class CsvWriter
	{
		private readonly StreamWriter _fileWriter;
		private readonly CsvTable _contentToWrite;

		private CsvWriter(StreamWriter fileWriter, CsvTable contentToWrite)
		{
			if (fileWriter == null)
			{
				throw new ArgumentNullException("fileWriter");
			}
			if (contentToWrite == null)
			{
				throw new ArgumentNullException("contentToWrite");
			}
			_contentToWrite = contentToWrite;
			_fileWriter = fileWriter;
		}

		/// <summary>
		/// Writes the contents of contentToWrite as CSV to the given writer,
		/// starting with the column headers followed by one line per row.
		/// </summary>
		/// <param name="fileWriter">The 'opened' writer used to write the content to</param>
		/// <param name="contentToWrite">The content to write as a CSV file</param>
		public static void WriteToCsv(StreamWriter fileWriter, CsvTable contentToWrite)
		{
			var writer = new CsvWriter(fileWriter, contentToWrite);
			writer.WriteToCsv();
		}

		private void WriteToCsv()
		{
			WriteColumnHeaders();
			WriteCsvRows();
		}

		private void WriteCsvRows()
		{
			foreach (var row in _contentToWrite.Rows)
			{
				WriteCsvRow(row);
			}
		}

		private void WriteCsvRow(IDictionary<string, string> row)
		{
			var sb = new StringBuilder();
			// Counts from 1 so a comma follows every item except the last; with three headers,
			// commas come after items 1 and 2.
			var index = 1;
			foreach (var key in _contentToWrite.ColumnHeaders)
			{
				string value;
				if (!row.TryGetValue(key, out value))
				{
					// A row with no value for a column writes an empty field, keeping every line
					// the same width as the header.
					value = "";
				}

				sb.Append(CreateDataItem(value));
				// Count() runs on every item; with a lazy headers sequence the whole sequence is
				// walked each time.
				if (index < _contentToWrite.ColumnHeaders.Count())
				{
					sb.Append(',');
				}
				index++;
			}

			WriteToStream(sb.ToString());
		}
		
		private void WriteColumnHeaders()
		{
			var sb = new StringBuilder();
			var index = 1;
			foreach (var colHeader in _contentToWrite.ColumnHeaders)
			{
				sb.Append(CreateDataItem(colHeader));
				if (index < _contentToWrite.ColumnHeaders.Count())
				{
					sb.Append(',');	
				}
				index++;
			}
			WriteToStream(sb.ToString());
		}

		private static string CreateDataItem(string value)
		{
			var returnValue = new StringBuilder();
			var quoteIndex = value.IndexOf('\"');
			if (quoteIndex != -1)
			{
				value = value.Replace("\"", "\"\"");
			}

			// Fields containing a comma or quote are wrapped in quotes; for example, a"b becomes
			// "a""b".
			if (value.Contains(",") || quoteIndex != -1)
			{
				returnValue.Append("\"")
					.Append(value)
					.Append("\"");
			}
			else
			{
				returnValue.Append(value);
			}
			return returnValue.ToString();
		}

		private void WriteToStream(string csvRow)
		{
			try
			{
				_fileWriter.WriteLine(csvRow);
			}
			finally
			{
				// Each line is flushed, even when the write throws, so a partially written file
				// holds every completed line.
				_fileWriter.Flush();
			}
		}
	}
}
