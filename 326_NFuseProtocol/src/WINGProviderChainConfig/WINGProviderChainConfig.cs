/*
 * Models a provider-chain configuration document as a tree of message objects and supplies the
 * marshaller that names its DTD, document and tags. TProviderChainGroup sits at the top, holding
 * lists of TTransformerChain and TSource plus one TAggregator and one TGlobalTransformers. Chains
 * hold TTransformer entries, and sources, aggregators and transformers hold TParameter name/value
 * pairs. Each type routes setField and getObjectField by matching the field name against fixed
 * literals. Single-valued fields are overwritten on each set. Array fields are instead passed by
 * ref to ExtendArray with the new element, so repeated sets for one name go through that helper,
 * which can swap in a new array.
 */
using System;
using com.obrotro.xml.rt;
using System.Collections.Generic;
using System.Linq;

namespace WINGProviderChainConfig
{
	public sealed class TAggregator : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// factory is an attribute. Parameter is an array of nested TParameter structs, and
		/// TransformerChainRef is an array of text strings.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("factory", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Parameter", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), new FieldDescriptor("TransformerChainRef", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string factory;
		public TParameter[] Parameter;
		public string[] TransformerChainRef;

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
		/// factory is overwritten on each call, but the two array fields go to ExtendArray with the
		/// cast element, so the same name may be set many times. A value of the wrong type throws
		/// InvalidCastException at the cast, before ExtendArray runs.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("factory".Equals(fieldName))
			{
				factory = (string) value;
				return true;
			}
			else if ("Parameter".Equals(fieldName))
			{
				ExtendArray<TParameter>(ref Parameter, (TParameter) value);
				return true;
			}
			else if ("TransformerChainRef".Equals(fieldName))
			{
				ExtendArray<string>(ref TransformerChainRef, (string) value);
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

		/// <summary>
		/// Returns the array fields themselves without copying, so writes into a returned array
		/// reach this object. A field that has never been set returns null rather than an empty
		/// array.
		/// </summary>
		public object getObjectField(string fieldName)
		{
			if ("factory".Equals(fieldName))
			{
				return factory;
			}
			else if ("Parameter".Equals(fieldName))
			{
				return Parameter;
			}
			else if ("TransformerChainRef".Equals(fieldName))
			{
				return TransformerChainRef;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class TGlobalTransformers : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// The single descriptor is an array of text strings, so this type carries only a list of
		/// chain references.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("TransformerChainRef", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string[] TransformerChainRef;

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
		/// Only TransformerChainRef is accepted. Any other name, including one that differs only in
		/// case, returns false and leaves the object unchanged.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("TransformerChainRef".Equals(fieldName))
			{
				ExtendArray<string>(ref TransformerChainRef, (string) value);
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
			if ("TransformerChainRef".Equals(fieldName))
			{
				return TransformerChainRef;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class TParameter : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// A name attribute plus the element's own value, giving one name/value pair. Lists of
		/// these are what sources, aggregators and transformers collect.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Parameter", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string name;
		public string Parameter;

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
		/// Both fields are plain assignments, so setting name twice keeps only the last value.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("name".Equals(fieldName))
			{
				name = (string) value;
				return true;
			}
			else if ("Parameter".Equals(fieldName))
			{
				Parameter = (string) value;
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
			if ("name".Equals(fieldName))
			{
				return name;
			}
			else if ("Parameter".Equals(fieldName))
			{
				return Parameter;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class TProviderChainGroup : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// Two repeated children and two singular ones. Each field's UM_ARRAY_STRUCT or UM_STRUCT
		/// kind must agree with how setField stores it, array fields through ExtendArray and
		/// singular ones by plain assignment.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("TransformerChain", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), new FieldDescriptor("Source", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), new FieldDescriptor("Aggregator", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), new FieldDescriptor("GlobalTransformers", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public TTransformerChain[] TransformerChain;
		public TSource[] Source;
		public TAggregator Aggregator;
		public TGlobalTransformers GlobalTransformers;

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
		/// A second Aggregator or GlobalTransformers set silently replaces the first, whereas each
		/// TransformerChain or Source set goes to ExtendArray. For example, the sequence Source(a),
		/// Aggregator(x), Source(b), Aggregator(y) leaves Aggregator equal to y and hands a and
		/// then b to ExtendArray.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("TransformerChain".Equals(fieldName))
			{
				ExtendArray<TTransformerChain>(ref TransformerChain, (TTransformerChain) value);
				return true;
			}
			else if ("Source".Equals(fieldName))
			{
				ExtendArray<TSource>(ref Source, (TSource) value);
				return true;
			}
			else if ("Aggregator".Equals(fieldName))
			{
				Aggregator = (TAggregator) value;
				return true;
			}
			else if ("GlobalTransformers".Equals(fieldName))
			{
				GlobalTransformers = (TGlobalTransformers) value;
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

		/// <summary>
		/// Unknown names throw ArgumentException. Array fields are returned as the live reference,
		/// or null if no element was ever set.
		/// </summary>
		public object getObjectField(string fieldName)
		{
			if ("TransformerChain".Equals(fieldName))
			{
				return TransformerChain;
			}
			else if ("Source".Equals(fieldName))
			{
				return Source;
			}
			else if ("Aggregator".Equals(fieldName))
			{
				return Aggregator;
			}
			else if ("GlobalTransformers".Equals(fieldName))
			{
				return GlobalTransformers;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class TSource : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// Two attributes, sourceType and factory, plus the same Parameter and TransformerChainRef
		/// arrays that TAggregator carries.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("sourceType", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("factory", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Parameter", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), new FieldDescriptor("TransformerChainRef", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string sourceType;
		public string factory;
		public TParameter[] Parameter;
		public string[] TransformerChainRef;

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
		/// Both attribute strings overwrite on each set, while the Parameter and
		/// TransformerChainRef arrays go through ExtendArray. A null or unmatched name returns
		/// false.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("sourceType".Equals(fieldName))
			{
				sourceType = (string) value;
				return true;
			}
			else if ("factory".Equals(fieldName))
			{
				factory = (string) value;
				return true;
			}
			else if ("Parameter".Equals(fieldName))
			{
				ExtendArray<TParameter>(ref Parameter, (TParameter) value);
				return true;
			}
			else if ("TransformerChainRef".Equals(fieldName))
			{
				ExtendArray<string>(ref TransformerChainRef, (string) value);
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
			if ("sourceType".Equals(fieldName))
			{
				return sourceType;
			}
			else if ("factory".Equals(fieldName))
			{
				return factory;
			}
			else if ("Parameter".Equals(fieldName))
			{
				return Parameter;
			}
			else if ("TransformerChainRef".Equals(fieldName))
			{
				return TransformerChainRef;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class TTransformer : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// A transformer has a factory attribute and a list of parameters. Unlike sources and
		/// aggregators, it has no chain references.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("factory", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Parameter", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string factory;
		public TParameter[] Parameter;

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
			if ("factory".Equals(fieldName))
			{
				factory = (string) value;
				return true;
			}
			else if ("Parameter".Equals(fieldName))
			{
				ExtendArray<TParameter>(ref Parameter, (TParameter) value);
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
			if ("factory".Equals(fieldName))
			{
				return factory;
			}
			else if ("Parameter".Equals(fieldName))
			{
				return Parameter;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class TTransformerChain : BaseXmlMessage, XmlMessage
	{
		/// <summary>
		/// An id attribute plus a list of transformers. Nothing in this type checks that id is
		/// present or unique.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("id", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Transformer", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public string id;
		public TTransformer[] Transformer;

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
		/// The id string is overwritten on each set, while each Transformer value is cast and
		/// passed to ExtendArray. A non-TTransformer value throws InvalidCastException.
		/// </summary>
		public bool setField(string fieldName, object value)
		{
			if ("id".Equals(fieldName))
			{
				id = (string) value;
				return true;
			}
			else if ("Transformer".Equals(fieldName))
			{
				ExtendArray<TTransformer>(ref Transformer, (TTransformer) value);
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
			if ("id".Equals(fieldName))
			{
				return id;
			}
			else if ("Transformer".Equals(fieldName))
			{
				return Transformer;
			}

			throw new System.ArgumentException();
		}

	}

	public sealed class WINGProviderChainConfigMarshaller : XmlMarshall
	{
		private static readonly string DTD = "WINGProviderChainConfig.dtd";
		private static readonly string DocumentName = "WINGProviderChainConfig";
		/// <summary>
		/// Tag list returned by getXmlTags. It names one element for each of the seven message
		/// types in this namespace, and the static array is returned without copying.
		/// </summary>
		private static readonly string[] XmlTag = new string[]{"ProviderChainGroup", "GlobalTransformers", "Aggregator", "Parameter", "Source", "TransformerChain", "Transformer"};

		/// <summary>
		/// Forwards the send version pair to the base constructor unchanged.
		/// </summary>
		public WINGProviderChainConfigMarshaller(int sendVersionMajor, int sendVersionMinor)
				: base(sendVersionMajor, sendVersionMinor)
		{
		}

		public WINGProviderChainConfigMarshaller() : base()
		{
		}

		/// <summary>
		/// These three overrides only return static constants. They are the only members this
		/// marshaller adds to XmlMarshall.
		/// </summary>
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

}
