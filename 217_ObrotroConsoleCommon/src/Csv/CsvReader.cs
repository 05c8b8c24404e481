/*
 * Parses CSV text from a StreamReader into a CsvTable through a single-use reader created by the
 * static ReadData. The first non-blank line is split into header names and checked against the
 * table's headers. Each later non-blank line is split by ParseCSVLine, paired with those headers
 * by position into a dictionary, and added as a row. Each physical line is parsed on its own.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obrotro.Console.Common.Csv
{
    /// <summary>
    /// Class to export information from a CSV file in the form of a <see cref="CsvTable"/> 
    /// </summary>
    public class CsvReader
    {
        private readonly StreamReader _streamReader;
        private CsvTable _csvTable;
        /// <summary>
        /// These flags make each instance read at most once: ReadData throws if called again or
        /// while a read is in progress.
        /// </summary>
        private volatile bool _hasReadData;
        private volatile bool _isReadingData;

        private CsvReader(StreamReader streamReader, CsvTable tableToPopulate)
        {
            if (streamReader == null)
            {
                throw new System.ArgumentNullException("streamReader");
            }

            if (tableToPopulate == null)
            {
                throw new System.ArgumentNullException("tableToPopulate");
            }

            _streamReader = streamReader;
            _csvTable = tableToPopulate;
        }

        /// <summary>
        /// Reads data from a CSV file using a <see cref="StreamReader"/>
        /// </summary>
        /// <param name="streamReader">The <see cref="StreamReader"/></param>
        /// <param name="tableToPopulate">The state of this object will be changed when this method returns. Rows will be added to this table, and
        /// if the column header field is null, this will also be changed. So the state of this parameter is updated after this call
        /// </param>
        public static void ReadData(StreamReader streamReader, CsvTable tableToPopulate)
        {
            var reader = new CsvReader(streamReader, tableToPopulate);
            reader.ReadData();
        }

        private void ReadData()
        {
            if (_hasReadData)
            {
                throw new System.InvalidOperationException("The data has already been obtained");
            }
            if (_isReadingData)
            {
                throw new System.InvalidOperationException("The data is already being obtained");
            }
            _isReadingData = true;
            
            var headerLine = ReadLine();
            if (_csvTable != null)
            {
                // Throws ArgumentNullException when the stream has no non-blank line, and
                // InvalidColumnHeadersException when the parsed names differ in content or order
                // from the table's headers.
                _csvTable.ValidateColumnHeaders(headerLine);
            }
            else
            {
                _csvTable = new CsvTable(headerLine);
            }

            // HasNext can be true while only blank lines remain, so ReadLine may still return
            // null, which ends the loop.
            while (HasNext())
            {
                var nextLine = ReadLine();
                if (nextLine == null)
                {
                    break;
                }
                IDictionary<string, string> val = new Dictionary<string, string>();
                // A short line leaves the later keys absent, and fields past the header count are
                // dropped. Repeated header names make Dictionary.Add throw.
                for (int i = 0; i < headerLine.Count; i++)
                {
                    if (nextLine.Count == i)
                    {
                        break;
                    }
                    val.Add(headerLine[i], nextLine[i]);
                }

                // AddRow throws DuplicateRowException when the table's IsDuplicate reports this
                // row as already present.
                _csvTable.AddRow(val);
            }
            _hasReadData = true;
            _isReadingData = false;
        }

        private IList<string> ReadLine()
        {
            var nextFullLine = ReadNextFullLine();
            if (nextFullLine != null)
            {
                return ParseCSVLine(nextFullLine);
            }

            return null;
        }

        /// <summary>
        /// Returns the next non-empty line, or null once the stream ends.
        /// </summary>
        private string ReadNextFullLine()
        {
            string val;
            do
            {
                if (_streamReader.EndOfStream)
                {
                    return null;
                }
                val = _streamReader.ReadLine();

            } while (string.IsNullOrEmpty(val));
            return val;
        }

        private bool HasNext()
        {
            return !_streamReader.EndOfStream;
        }

        /// <summary>
        /// Splits on commas outside quotes and trims each field. A quote opens a quoted segment, a
        /// doubled quote inside it yields one literal quote, and a lone quote followed by any other
        /// character closes it. Example: a,"b,""c""",d gives a, then b,"c", then d.
        /// </summary>
        private static IList<string> ParseCSVLine(string line)
        {
            var inQuoteSegment = false;
            var checkForDouble = false;
            IList<string> returnValue = new List<string>();
            var sb = new StringBuilder();

            foreach (var currentChar in line)
            {
                // A pending quote followed by a non-quote character means the segment closed at
                // that quote.
                if (inQuoteSegment && checkForDouble && currentChar != '\"')
                {
                    inQuoteSegment = false;
                    checkForDouble = false;
                }

                switch (currentChar)
                {
                    case '"':
                        if (!inQuoteSegment)
                        {
                            inQuoteSegment = true;
                        }
                        else
                        {
                            if (!checkForDouble)
                            {
                                checkForDouble = true;
                            }
                            else
                            {
                                sb.Append(currentChar);
                                checkForDouble = false;
                            }
                        }
                        break;
                    case ',':
                        if (inQuoteSegment)
                        {
                            sb.Append(currentChar);
                        }
                        else
                        {
                            returnValue.Add(sb.ToString().Trim());
                            sb.Length = 0;
                        }
                        break;
                    default:
                        sb.Append(currentChar);
                        break;
                }
            }
            // A trailing comma adds no empty final field because the builder is empty. A
            // whitespace-only last field still becomes an empty string.
            if (sb.Length > 0)
            {
                returnValue.Add(sb.ToString().Trim());
            }
            return returnValue;
        }
    }
}
