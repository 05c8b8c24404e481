/*
 * User identity with a UserName string and a nested TDomain. The descriptors mark UserName as a
 * text value and Domain as a struct field of kind UM_CURRENT_ELEMENT_NAME. The XML runtime fills
 * and reads both by name through setField and getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TUserId : BaseXmlMessage, XmlMessage
	{
		public string UserName;

		public TDomain Domain;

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
		/// Neither field is boolean or integer, so the typed setters return false and the typed
		/// getters throw ArgumentException for every name.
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
		/// Domain is cast to TDomain, so a value of any other type, such as a string, throws
		/// InvalidCastException; an unknown name returns false.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("UserName".Equals(fieldName))
			{
				UserName = (string)value;
				return true;
			}
			if ("Domain".Equals(fieldName))
			{
				Domain = (TDomain)value;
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
			if ("UserName".Equals(fieldName))
			{
				return UserName;
			}
			if ("Domain".Equals(fieldName))
			{
				return Domain;
			}
			throw new ArgumentException();
		}

		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
		{
			new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
		};

		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);
	}
}
