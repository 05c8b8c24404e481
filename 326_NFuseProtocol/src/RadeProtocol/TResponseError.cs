/*
 * Models an error response with a single ErrorId string. The static descriptor array lists it as a
 * text value, and setField and getObjectField are the name-based path the XML runtime uses to fill
 * and read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TResponseError : BaseXmlMessage, XmlMessage
	{
		public string ErrorId;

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
		/// Only the exact name "ErrorId" matches; storing a non-string value throws
		/// InvalidCastException.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("ErrorId".Equals(fieldName))
			{
				ErrorId = (string)value;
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
			if ("ErrorId".Equals(fieldName))
			{
				return ErrorId;
			}
			throw new ArgumentException();
		}

		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
		{
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
		};

		/// <summary>
		/// Built once per type from the array above; a duplicate tag there would make ToDictionary
		/// throw during type initialisation.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);
	}
}
