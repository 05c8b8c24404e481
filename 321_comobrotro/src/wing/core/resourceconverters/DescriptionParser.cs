/*
 * Splits a description at the first case-insensitive "KEYWORDS:" marker into the text before it
 * and a tail of keywords and name=value properties. Any further markers in the tail are folded
 * into spaces. The tail is then matched against one anchored regex, and the named captures are
 * read back as a keyword array and a PropertyValues map. A tail that fails the match leaves the
 * whole raw description in place, with no keywords or properties.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.obrotro.wing.core.xmlclient.util;
using Obrotro.DeliveryServices.CoreUtilities;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.resourceconverters {
	/// <summary>
	/// A parser to extract the parts from a description that GetApplicationsState etc. return.
	/// </summary>
	public class DescriptionParser
	{
		private const string KeywordsReservedName = "KEYWORDS:";
		/// <summary>
		/// A property is a name without spaces, '=' or quotes, then '=', then either a quoted value
		/// that may hold spaces or a bare value that may be empty. Both value forms capture into
		/// the same PropertyValue group.
		/// </summary>
		private const string PropertyPattern = @"(?'PropertyName'[^\s\=\""]+)\=(?:(?:\""(?'PropertyValue'[^\""]*)\"")|(?'PropertyValue'[^\s\=\""]*))";
		private const string KeywordPattern = @"(?'Keyword'[^\s=\""]+)";

		/// <summary>
		/// The pattern is anchored at both ends, so a single stray token such as an unmatched quote
		/// fails the whole match. Tokens are separated by whitespace, and each is tried as a
		/// keyword before it is tried as a property.
		/// </summary>
		private static readonly string FullPattern = String.Format(
			                                 @"^({0}\s*(?:{1}|{2})?(?:\s+(?:{1}|{2}))*)\s*$",
			KeywordsReservedName,
			KeywordPattern,
			PropertyPattern);

		private static readonly Regex FullPatternRegex = new Regex(FullPattern, RegexOptions.IgnoreCase);
		private const string KeywordGroupName = "Keyword";
		private const string PropertyNameGroupName = "PropertyName";
		private const string PropertyValueGroupName = "PropertyValue";
		private const StringComparison Comparison = StringComparison.OrdinalIgnoreCase;

		/// <summary>
		/// Parse a desription into the cleaned form (without keywords), along with the keywords and properties.
		/// </summary>
		/// <param name="rawDescription"></param>
		/// <returns></returns>
		public ParsedDescription ParseDescription(string rawDescription) {
			if (string.IsNullOrEmpty(rawDescription)) {
				return new ParsedDescription(string.Empty, null, null);
			}

		    int keywordStart = rawDescription.IndexOf(KeywordsReservedName, Comparison);

			if (keywordStart == -1) {
				return new ParsedDescription(rawDescription, null, null);
			}

			// Example: Editor KEYWORDS:Auto mode="a b" keywords:Primary gives cleaned text
			// "Editor", keywords Auto and Primary, and property mode with the value "a b".
			string cleanedDescription = rawDescription.Substring(0, keywordStart).Trim();
			string descriptionWithKeywordsClean = CleanKeywords(rawDescription.Substring(keywordStart).Trim());
			Match match = FullPatternRegex.Match(descriptionWithKeywordsClean);
			if (!match.Success) {
				return new ParsedDescription(rawDescription, null, null);
			}

			string[] keywords = ExtractKeywords(match);
			PropertyValues properties = ExtractProperties(match);

			return new ParsedDescription(cleanedDescription, keywords, properties);
		}

		private static string CleanKeywords(string toClean) {
			string keywords = toClean.Substring(KeywordsReservedName.Length);
			int next;
			// Each later marker is replaced by a space, so "KEYWORDS:A KEYWORDS:B" becomes
			// "KEYWORDS: A  B" for the regex.
			while ((next = keywords.IndexOf(KeywordsReservedName, Comparison)) != -1) {
				keywords = String.Format("{0} {1}", keywords.Substring(0, next), keywords.Substring(next + KeywordsReservedName.Length));
			}
			return String.Format("{0} {1}", KeywordsReservedName, keywords).TrimEnd();
		}

		private static string[] ExtractKeywords(Match match) {
			List<string> list = match.GetGroupValues(KeywordGroupName);
			return list == null ? null : list.ToArray();
		}

		private static PropertyValues ExtractProperties(Match match) {
			List<string> properties = match.GetGroupValues(PropertyNameGroupName);
			List<string> propertyValues = match.GetGroupValues(PropertyValueGroupName);

			if (properties == null || propertyValues == null) {
				return null;
			}

			var dictionary = new Dictionary<string, List<string>>();
			// Each property capture adds one name and one value, so index i pairs a name with its
			// value. A repeated name collects its values in order under one case-sensitive key.
			int length = Math.Min(properties.Count, propertyValues.Count);

			for (int i = 0; i < length; i++) {
				MergeMultiProperty(dictionary, properties[i], propertyValues[i]);
			}

			return new PropertyValues(dictionary);
		}

		private static void MergeMultiProperty<TKey, TValue>(IDictionary<TKey, List<TValue>> dictionary, TKey key, TValue value) {
			List<TValue> values;
			if (dictionary.TryGetValue(key, out values)) {
				values.Add(value);
			} else {
				dictionary.Add(key, new List<TValue> {value});
			}
		}
	}

	/// <summary>
	/// Returned from extracting keywords & properties from a raw description.
	/// One or more of the parts may be null if the description contained no keywords or properties.
	/// </summary>
	public class ParsedDescription {
		private readonly string cleanedDescription;
		private readonly string[] keywords;
		private readonly PropertyValues properties;

		public ParsedDescription(string cleanedDescription, string[] keywords, PropertyValues properties) {
			this.cleanedDescription = cleanedDescription;
			this.keywords = keywords;
			this.properties = properties;
		}

		public string CleanedDescription {
			get { return cleanedDescription; }
		}

		public string[] Keywords {
			get { return keywords; }
		}

		public PropertyValues Properties {
			get { return properties; }
		}
	}
}
