/*
 * Defines the marshaller for the RadeProtocol document and three message types that expose their
 * fields to a generic runtime by string name. The marshaller returns the DTD name, document name
 * and tag list. Each message holds a static descriptor table plus a dictionary built over it.
 * Reads and writes are routed by comparing the field name against fixed string literals. Every
 * field here is a string or a nested struct, so in all three types the bool and int setters return
 * false and the typed getters throw.
 */
using System;
using com.obrotro.xml.rt;
using System.Collections.Generic;
using System.Linq;

namespace RadeProtocol
{
	public sealed class RadeProtocolMarshaller : XmlMarshall
	{
		private static readonly string DTD = "Rade.dtd";
		private static readonly string DocumentName = "RadeProtocol";
		/// <summary>
		/// Tag names that getXmlTags returns. This static array is handed out without copying, so a
		/// caller that writes into the result changes it for every instance.
		/// </summary>
		private static readonly string[] XmlTag = new string[]{"ResponseError", "ResponsePreLaunchError", "RequestPreLaunchError", "AppInfo", "ServerAddress", "ResponseAppStartFailed", "RequestAppStartFailed", "ResponseNewHost", "RequestNewHost", "ResponseResetSession", "RequestResetSession", "UserId", "Domain", "ResponseAppClosed", "RequestAppClosed", "ResponseRenewLicense", "RequestRenewLicense", "ResponseKeepAlive", "RequestKeepAlive", "ResponseAppStarted", "RequestAppStarted", "ResponseLicense", "RequestLicense"};

		/// <summary>
		/// Passes the send version pair straight to the base constructor. This class keeps no
		/// per-instance state; it has only its static name constants.
		/// </summary>
		public RadeProtocolMarshaller(int sendVersionMajor, int sendVersionMinor)
				: base(sendVersionMajor, sendVersionMinor)
		{
		}

		/// <summary>
		/// The parameterless form leaves the version choice to the base default constructor.
		/// </summary>
		public RadeProtocolMarshaller() : base()
		{
		}

		public override string getDTDName()
		{
			return DTD;
		}

		public override string getDocumentName()
		{
			return DocumentName;
		}

		public override string[] getXmlTags()
		{
			return XmlTag;
		}

	}

	public sealed class TAppInfo : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// Three string fields plus a nested ServerAddress struct. The names here must match the
		/// literals tested in setField and getObjectField, or a described field could never be set
		/// or read.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("FName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("AppId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("ServerAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};
		/// <summary>
		/// Keyed by each descriptor's XmlTag. ToDictionary throws on a repeated key, so two
		/// descriptors sharing a tag would make the type fail to initialize.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string InName;
		public string FName;
		public string AppId;
		public TServerAddress ServerAddress;

		public FieldDescriptor[] Fields => fields;
		public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

		public bool setField(string fieldName, bool value)
		{
			return false;
		}

		public bool setField(string fieldName, int value)
		{
			return false;
		}

		/// <summary>
		/// Names are matched by ordinal, case-sensitive comparison, and a null or unknown name
		/// falls through to false. A value of the wrong type throws InvalidCastException at the
		/// cast, while a null value is stored as null.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("InName".Equals(fieldName))
			{
				InName = (string) value;
				return true;
			}
			else if ("FName".Equals(fieldName))
			{
				FName = (string) value;
				return true;
			}
			else if ("AppId".Equals(fieldName))
			{
				AppId = (string) value;
				return true;
			}
			else if ("ServerAddress".Equals(fieldName))
			{
				ServerAddress = (TServerAddress) value;
				return true;
			}

			return false;
		}

		/// <summary>
		/// AppInfo has no boolean field, so any name, valid or not, throws ArgumentException.
		/// </summary>
		public bool getBooleanField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		public int getIntField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		public int[] getIntArrayField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		/// <summary>
		/// Mirrors setField for reads, but an unknown name throws ArgumentException instead of
		/// returning false. Callers must therefore ask only for names from the descriptor table.
		/// </summary>
		public object getObjectField(string fieldName)
		{
			if ("InName".Equals(fieldName))
			{
				return InName;
			}
			else if ("FName".Equals(fieldName))
			{
				return FName;
			}
			else if ("AppId".Equals(fieldName))
			{
				return AppId;
			}
			else if ("ServerAddress".Equals(fieldName))
			{
				return ServerAddress;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class TDomain : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// Pairs an attribute named type with the element's own value, held in Domain. A single
		/// Domain element thus fills two separate fields.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Domain", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string type;
		public string Domain;

		public FieldDescriptor[] Fields => fields;
		public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

		public bool setField(string fieldName, bool value)
		{
			return false;
		}

		public bool setField(string fieldName, int value)
		{
			return false;
		}

		/// <summary>
		/// A second set for the same name overwrites the first, since both fields are plain
		/// assignments.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("type".Equals(fieldName))
			{
				type = (string) value;
				return true;
			}
			else if ("Domain".Equals(fieldName))
			{
				Domain = (string) value;
				return true;
			}

			return false;
		}

		public bool getBooleanField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		public int getIntField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		public int[] getIntArrayField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		public object getObjectField(string fieldName)
		{
			if ("type".Equals(fieldName))
			{
				return type;
			}
			else if ("Domain".Equals(fieldName))
			{
				return Domain;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class TRequestAppClosed : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// Four plain string fields. Nothing in this type parses or checks their text, so whatever
		/// is set is returned unchanged by getObjectField.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("AppId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string Routing;
		public string SessionId;
		public string ClientId;
		public string AppId;

		public FieldDescriptor[] Fields => fields;
		public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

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
			if ("Routing".Equals(fieldName))
			{
				Routing = (string) value;
				return true;
			}
			else if ("SessionId".Equals(fieldName))
			{
				SessionId = (string) value;
				return true;
			}
			else if ("ClientId".Equals(fieldName))
			{
				ClientId = (string) value;
				return true;
			}
			else if ("AppId".Equals(fieldName))
			{
				AppId = (string) value;
				return true;
			}

			return false;
		}

		public bool getBooleanField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		public int getIntField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		public int[] getIntArrayField(string fieldName)
		{
			throw new System.ArgumentException();
		}

		public object getObjectField(string fieldName)
		{
			if ("Routing".Equals(fieldName))
			{
				return Routing;
			}
			else if ("SessionId".Equals(fieldName))
			{
				return SessionId;
			}
			else if ("ClientId".Equals(fieldName))
			{
				return ClientId;
			}
			else if ("AppId".Equals(fieldName))
			{
				return AppId;
			}

			throw new System.ArgumentException();
		}

	}

}
