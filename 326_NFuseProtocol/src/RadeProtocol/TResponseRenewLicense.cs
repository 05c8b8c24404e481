/*
 * Renew-license response carrying Duration, ErrorId and ErrorCode as strings. The static
 * descriptor table marks each as a text value. The XML runtime uses setField(string, object) to
 * store values it reads and getObjectField to fetch them, and both match the exact field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TResponseRenewLicense : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// Kept as the raw string text; nothing in this class converts it to a number or time span.
		/// </summary>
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
		/// For example, setField("ErrorCode", "5") sets ErrorCode and returns true, while
		/// setField("Routing", "x") returns false because this type has no Routing field.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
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

		public object getObjectField(string fieldName)
		{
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
		/// The order here matches the branch order in both accessors.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
		{
			new FieldDescriptor("Duration", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ErrorCode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
		};

		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);
	}
}
