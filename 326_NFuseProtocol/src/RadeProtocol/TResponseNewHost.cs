/*
 * New-host response with Routing, ErrorId and ErrorCode strings, each described as a text value in
 * the static descriptor array. The XML runtime sets them by name through setField(string, object)
 * and reads them through getObjectField. The typed boolean and integer accessors have no fields to
 * serve, so their setters return false and their getters throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TResponseNewHost : BaseXmlMessage, XmlMessage
	{
		public string Routing;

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
		/// Routing is tested first, then the two error fields. An unmatched name returns false, and
		/// a non-string value throws InvalidCastException.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("Routing".Equals(fieldName))
			{
				Routing = (string)value;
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
			if ("Routing".Equals(fieldName))
			{
				return Routing;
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

		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
		{
			new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ErrorCode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
		};

		/// <summary>
		/// Keyed by each descriptor's XmlTag; every instance shares this dictionary and the array.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);
	}
}
