/*
 * Reset-session response with ErrorId and ErrorCode strings. They are exposed to the generic XML
 * runtime through a static descriptor array, a tag-keyed lookup built from it, and the name-based
 * setField and getObjectField methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TResponseResetSession : BaseXmlMessage, XmlMessage
	{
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

		/// <summary>
		/// Both typed setters return false for every name, since the only fields are strings.
		/// </summary>
		public bool setField(string fieldName, bool value)
		{
			return false;
		}

		public bool setField(string fieldName, int value)
		{
			return false;
		}

		/// <summary>
		/// The cast to string throws InvalidCastException for any other type; an unknown name
		/// returns false.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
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
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ErrorCode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
		};

		/// <summary>
		/// Built once when the type is initialised; duplicate tags in the array would make
		/// ToDictionary throw.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);
	}
}
