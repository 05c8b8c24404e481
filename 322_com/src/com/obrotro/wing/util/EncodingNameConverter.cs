using System.Collections.Generic;
using System.Text;

namespace com.obrotro.wing.util
{
	/// <summary>
	/// Turns an ICA file's InputEncoding name (a Java-style charset name such as ISO8859_1 or
	/// UTF8) into its IANA name and .NET encoding.
	/// </summary>
	public static class EncodingNameConverter
	{
		public const string IcaEncIso88591 = "ISO8859_1";

		private static readonly Dictionary<string, string> IanaNames = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
		{
			{ IcaEncIso88591, "ISO-8859-1" },
			{ "UTF8", "UTF-8" },
			{ "SJIS", "Shift_JIS" },
			{ "EUC_JP", "EUC-JP" },
			{ "EUC_KR", "EUC-KR" },
		};

		/// <summary>
		/// Names the table doesn't hold are given with '_' read as '-'.
		/// </summary>
		public static string ICAtoIANA(string icaName)
		{
			string iana;
			return IanaNames.TryGetValue(icaName, out iana) ? iana : icaName.Replace('_', '-');
		}

		public static Encoding ICAtoEncoding(string icaName)
		{
			return Encoding.GetEncoding(ICAtoIANA(icaName));
		}
	}
}
