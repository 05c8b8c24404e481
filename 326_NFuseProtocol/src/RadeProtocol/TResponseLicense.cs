/*
 * License response carrying six string values: Routing, SessionId, Annoyance, Duration, ErrorId
 * and ErrorCode, all declared as text values in the static descriptor table. The XML runtime fills
 * them through setField(string, object) and reads them through getObjectField, each of which walks
 * the same chain of name checks in table order. All values stay strings here; this class does not
 * parse Duration into a number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TResponseLicense : BaseXmlMessage, XmlMessage
	{
		public string Routing;

		public string SessionId;

		public string Annoyance;

		public string Duration;

		public string ErrorId;

		public string ErrorCode;

		public FieldDescriptor[] Fields
		{
			get
			{
				return fields;
			}
		}

		public Dictionary<string, FieldDescriptor> FieldLookup
		{
			get
			{
				return fieldLookup;
			}
		}

		public bool setField(string fieldName, bool value)
		{
			return false;
		}

		public bool setField(string fieldName, int value)
		{
			return false;
		}

		/// <summary>
		/// Matching is exact and case-sensitive. For example, setField("Duration", "30") stores the
		/// string "30" and returns true, while setField("duration", "30") returns false. A
		/// non-string value throws InvalidCastException.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("Routing".Equals(fieldName))
			{
				Routing = (string)value;
				return true;
			}
			if ("SessionId".Equals(fieldName))
			{
				SessionId = (string)value;
				return true;
			}
			if ("Annoyance".Equals(fieldName))
			{
				Annoyance = (string)value;
				return true;
			}
			if ("Duration".Equals(fieldName))
			{
				Duration = (string)value;
				return true;
			}
			if ("ErrorId".Equals(fieldName))
			{
				ErrorId = (string)value;
				return true;
			}
			if ("ErrorCode".Equals(fieldName))
			{
				ErrorCode = (string)value;
				return true;
			}
			return false;
		}

		public bool getBooleanField(string fieldName)
		{
			throw new ArgumentException();
		}

		public int getIntField(string fieldName)
		{
			throw new ArgumentException();
		}

		public int[] getIntArrayField(string fieldName)
		{
			throw new ArgumentException();
		}

		/// <summary>
		/// Checks run in the same order as in setField, and a name outside the six throws
		/// ArgumentException.
		/// </summary>
		public object getObjectField(string fieldName)
		{
			if ("Routing".Equals(fieldName))
			{
				return Routing;
			}
			if ("SessionId".Equals(fieldName))
			{
				return SessionId;
			}
			if ("Annoyance".Equals(fieldName))
			{
				return Annoyance;
			}
			if ("Duration".Equals(fieldName))
			{
				return Duration;
			}
			if ("ErrorId".Equals(fieldName))
			{
				return ErrorId;
			}
			if ("ErrorCode".Equals(fieldName))
			{
				return ErrorCode;
			}
			throw new ArgumentException();
		}

		/// <summary>
		/// Adding a field means adding a public member, a descriptor here, and matching branches in
		/// both setField and getObjectField; the lookup below is derived from this array.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
		{
			new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Annoyance", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Duration", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ErrorCode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
		};

		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);
	}
}
