using System.Configuration;
using System.Linq;
using System.Xml;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model.Common;

namespace Obrotro.DeliveryServices.Configuration
{
    /// <summary>
    /// A list of named values, such as the data of a route (&lt;data&gt;&lt;add name="..." value="..." /&gt;&lt;/data&gt;).
    /// </summary>
    [ConfigurationCollection(typeof(ObjectElement))]
    public class ObjectCollection : ConfigurationElementCollection<string, ObjectElement>, IConfigManagement
    {
        new public ObjectElement this[string name]
        {
            get { return (ObjectElement)BaseGet(name); }
        }

        /// <summary>
        /// The entries whose value is set, by name.
        /// </summary>
        public ObjectDictionary GetValues()
        {
            var values = new ObjectDictionary();
            foreach (ObjectElement element in Entries().Where(element => element.IsValueSet))
            {
                values[element.Name] = element.Value;
            }
            return values;
        }

        /// <summary>
        /// Replaces the entries with the given list of (name, value) pairs (an <see cref="ObjectDatas"/>).
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            Clear();
            foreach (ObjectData data in (ObjectDatas)configurationObject)
            {
                Add(new ObjectElement { Name = data.Name, Value = data.Value });
            }
        }

        /// <summary>
        /// The entries as an <see cref="ObjectDatas"/>, in order.
        /// </summary>
        public IConfigObject Get()
        {
            var datas = new ObjectDatas();
            datas.AddRange(Entries().Select(element => new ObjectData(element.Name) { Value = element.Value }));
            return datas;
        }
    }

    public class ObjectElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string ValueAttribute = "value";

        [ConfigurationProperty(NameAttribute, IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(ValueAttribute)]
        public string Value
        {
            get { return (string)this[ValueAttribute]; }
            set { this[ValueAttribute] = value; IsValueSet = true; }
        }

        /// <summary>
        /// True when the value attribute is given in the configuration, even empty, or set in code.
        /// </summary>
        public bool IsValueSet { get; private set; }

        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            IsValueSet = reader.GetAttribute(ValueAttribute) != null;
            base.DeserializeElement(reader, serializeCollectionKey);
        }
    }
}
