/*
 * Writes comma-separated rows to a text file. The constructor creates or overwrites the file.
 * WriteHead is meant to write the header row once, OnNext writes one data row per call, and
 * OnCompleted closes the writer, after which neither write method may be used. CsvItem does the
 * field formatting through implicit conversions, so callers can pass strings, ints and DateTimes
 * straight in as the params arguments.
 */
using System;
using System.IO;

namespace ScoutUtil.Utils.Common
{
    class CsvFormatter
    {
        
        private readonly TextWriter _textWriter;

        public CsvFormatter(string filename)
        {
            _textWriter = File.CreateText(filename);
        }

        // call only once as it is header
        public void WriteHead(params CsvItem[] heads)
        {
            writeLine(heads);
        }

        public void OnCompleted()
        {
            _textWriter.Close();
        }

        public void OnNext(params CsvItem[] parms)
        {
            writeLine(parms);
        }

        /// <summary>
        /// Fields are joined with commas and no separator follows the last one. An empty argument
        /// list still writes an empty line.
        /// </summary>
        private void writeLine(params CsvItem[] parms)
        {
            bool first = true;
            foreach (CsvItem v in parms)
            {
                if (!first) 
                {
                    _textWriter.Write(",");
                }
                first = false;
                _textWriter.Write(v.ToString());
            }
            _textWriter.WriteLine();
        }

        /// <summary>
        /// Holds the text of one field exactly as it will be written. The public constructor does
        /// no quoting, so only the conversion operators below escape values.
        /// </summary>
        public class CsvItem
        {
            private readonly string _value;

            public CsvItem(string value)
            {
                _value = value;
            }

            public override string ToString()
            {
                return _value;
            }

            /// <summary>
            /// Wraps the string in double quotes and doubles any quote inside it. For example, He
            /// said "hi" becomes "He said ""hi""". A null string becomes "", which is an empty
            /// quoted field.
            /// </summary>
            public static implicit operator CsvItem(string value)
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                return new CsvItem(string.Format("\"{0}\"", value.Replace("\"", "\"\"")));
            }

            /// <summary>
            /// Ints are written unquoted, in the current culture's formatting.
            /// </summary>
            public static implicit operator CsvItem(int value)
            {
                return new CsvItem(value.ToString());
            }

            /// <summary>
            /// The "O" round-trip format keeps the full precision and the offset or kind marker;
            /// the result is quoted like strings are.
            /// </summary>
            public static implicit operator CsvItem(DateTime value)
            {
                return new CsvItem("\"" + value.ToString("O") + "\"");
            }
        }
    }
}
