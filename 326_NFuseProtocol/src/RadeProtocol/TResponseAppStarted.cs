/*
 * Carries ErrorId and ErrorCode strings for an app-started response. The XML runtime reaches them
 * by field name through setField and getObjectField, guided by a static two-entry descriptor table
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TResponseAppStarted : BaseXmlMessage, XmlMessage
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
		/// There are no boolean or integer fields, so both typed setters report false for any name.
		/// </summary>
		public bool setField(string fieldName, bool value)
		{
			return false;
		}

		public bool setField(string fieldName, int value)
		{
			return false;
		}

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
		
		/// <summary>
		/// Unknown names, including ones that differ only in casing, throw ArgumentException rather
		/// than returning null. A null result therefore means the field exists but is unset or was
		/// set to null.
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
