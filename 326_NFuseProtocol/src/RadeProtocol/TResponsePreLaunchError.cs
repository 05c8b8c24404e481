/*
 * Pre-launch error response holding ErrorId and ErrorCode strings. A static two-entry descriptor
 * table declares both as text values, and the XML runtime moves data in through setField and out
 * through getObjectField using those names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TResponsePreLaunchError : BaseXmlMessage, XmlMessage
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

		public bool setField(string fieldName, bool value)
		{
			return false;
		}

		public bool setField(string fieldName, int value)
		{
			return false;
		}

		/// <summary>
		/// Casting null to string succeeds, so a null value clears the field and still returns
		/// true.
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

		/// <summary>
		/// This type has no boolean, integer or integer-array fields, so these three getters throw
		/// ArgumentException whatever the name.
		/// </summary>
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
		/// An unknown name throws rather than returning null.
		/// </summary>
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

		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);
	}
}
