/*
 * Server address element with two string fields: addresstype, declared as an attribute, and
 * ServerAddress, declared as a current-element value. The XML runtime stores both through setField
 * and reads them through getObjectField; there are no typed boolean or integer fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	public sealed class TServerAddress : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// The lower-case name must match the descriptor tag and the string tests in both accessors
		/// exactly, since comparison is case-sensitive.
		/// </summary>
		public string addresstype;

		public string ServerAddress;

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

		public bool setField(string fieldName, object value)
		{
			if ("addresstype".Equals(fieldName))
			{
				addresstype = (string)value;
				return true;
			}
			if ("ServerAddress".Equals(fieldName))
			{
				ServerAddress = (string)value;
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
			if ("addresstype".Equals(fieldName))
			{
				return addresstype;
			}
			if ("ServerAddress".Equals(fieldName))
			{
				return ServerAddress;
			}
			throw new ArgumentException();
		}

		/// <summary>
		/// Unlike the response types, these descriptors use the attribute and current-element kinds
		/// rather than the text-value kind.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
		{
			new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("ServerAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};

		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);
	}
}
