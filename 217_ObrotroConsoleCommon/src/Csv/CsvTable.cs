using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Console.Common.Csv
{
	/// <summary>
	/// A class representing a table of data obtained from a CSV file
	/// </summary>
	public class CsvTable
	{
		/// <summary>
		/// Rows keep their insertion order, which is the order the writer writes them in.
		/// </summary>
		private readonly IList<IDictionary<string, string>> _rows = new List<IDictionary<string, string>>();

		/// <summary>
		/// This protected constructor comes with a contract for child classes.
		/// Children can use this parameterless constructor, as long as the child class ensures the column headers are set via <see cref="SetHeaders"/> method prior
		/// to calling any other method
		/// </summary>
		protected CsvTable()
		{
		}

		/// <summary>
		/// Class constructor taking the column header fields as a parameter array
		/// </summary>
		/// <param name="columnHeaders">The names of the column headers</param>
		public CsvTable(params string[] columnHeaders) : this(columnHeaders as IEnumerable<string>)
		{
		}

		/// <summary>
		/// Constructs a class with the <paramref name="columnHeaders"/> field
		/// </summary>
		/// <param name="columnHeaders">The column headers to validate against</param>
		public CsvTable(IEnumerable<string> columnHeaders)
		{
			if (columnHeaders == null)
			{
				throw new ArgumentNullException("columnHeaders");
			}

			// At least one header is required, so a table built through this constructor always
			// has columns to validate rows against.
			if (columnHeaders.Count() == 0)
			{
				throw new ArgumentException("The column headers must have content", "columnHeaders");
			}
			// The sequence is stored as given, not copied, so a lazy or mutable source is read
			// again on each use.
			ColumnHeaders = columnHeaders;
		}

		/// <summary>
		/// Gets the column header content
		/// </summary>
		public IEnumerable<string> ColumnHeaders { get; private set; }

		/// <summary>
		/// Gets the currents row content of data obtained from a CSV file
		/// </summary>
		public IEnumerable<IDictionary<string, string>> Rows
		{
			get
			{
				return _rows;
			}
		}

		/// <summary>
		/// Adds a row to the table
		/// </summary>
		/// <param name="row">The row content to add</param>
		public void AddRow(IDictionary<string, string> row)
		{
			if (ColumnHeaders == null)
			{
				throw new InvalidOperationException("Cannot add rows without defining headers");
			}
			if (IsDuplicate(row))
			{
				// The message passed here is a fixed string, not a resource key.
				throw new DuplicateRowException("This table already contains a unique row of this index");
			}
			_rows.Add(row);
		}

		/// <summary>
		/// Adds all rows to the current set
		/// </summary>
		/// <param name="rows">The rows to add</param>
		public void AddRowRange(IEnumerable<IDictionary<string, string>> rows)
		{
			if (ColumnHeaders == null)
			{
				throw new InvalidOperationException("Cannot add rows without defining headers");
			}
			foreach (var row in rows)
			{
				AddRow(row);
			}
		}

		/// <summary>
		/// This method can be overridden, as well as <see cref="ValidateColumnHeaders"/> to custom values for what constitutes duplicate columns
		/// </summary>
		/// <param name="row">The row to test for uniqueness</param>
		/// <returns>True if this row adds to already existing data</returns>
		public virtual bool IsDuplicate(IDictionary<string, string> row)
		{
			// Contains on dictionaries compares references, so by default only adding the very
			// same dictionary object twice counts as a duplicate.
			return (Rows.Contains(row));
		}

		/// <summary>
		/// Validates the column headers against the set header values if they are already set. If the headers are not already set, nothing
		/// is done. Child classes can override this behavior to always validate against a 'default'
		/// </summary>
		/// <param name="columnHeaders">The list of objects to validate</param>
		public virtual void ValidateColumnHeaders(IList<string> columnHeaders)
		{
			if (columnHeaders == null)
			{
				throw new ArgumentNullException("columnHeaders");
			}
			// Order matters, so the same names in a different order are rejected.
			if (ColumnHeaders != null && !columnHeaders.SequenceEqual(ColumnHeaders))
			{
				// The message is a resource key name, not user-facing text.
				throw new InvalidColumnHeadersException("Error_IncorrectColumnHeaders");
			}
		}

		/// <summary>
		/// This method sets the column headers to what's specified in the <paramref name="columnHeaders"/> parameter
		/// It can ONLY be called once, and must be called with a non-null value.
		/// Call this method if using the <see cref="CsvTable()"/> constructor.
		/// </summary>
		/// <param name="columnHeaders">The column headers</param>
		protected void SetHeaders(IEnumerable<string> columnHeaders)
		{
			if (ColumnHeaders != null)
			{
				throw new InvalidOperationException("Cannot set headers multiple times");
			}
			// A null argument is stored, leaving the table still without headers, and does not
			// count as a call for the once-only check.
			ColumnHeaders = columnHeaders;
		}
	}
}
