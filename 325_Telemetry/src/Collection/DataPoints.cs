namespace Telemetry.Collection
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="DataPoints.xsd")]
    public class DataPoint {
        /// <remarks/>
        public string OutputName { get; set; }

        /// <remarks/>
        [XmlArrayItemAttribute(IsNullable=false)]
        public Parameter[] Parameters { get; set; }
        public string GetParameter(string name)
        {
            if(Parameters == null)
            {
                throw new System.InvalidOperationException(string.Format("Data point {0} doesn't have parameters defined", OutputName));
            }
            foreach (Parameter parameter in Parameters)
            {
                if(0 == string.Compare(parameter.Name, name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return parameter.Value;
                }
            }
            throw new System.Collections.Generic.KeyNotFoundException(string.Format("Data point {0} doesn't have parameter {1}", OutputName, name));
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="DataPoints.xsd")]
    [XmlRootAttribute(Namespace="DataPoints.xsd", IsNullable=false)]
    public class RootNode {
        /// <remarks/>
        public string UploadUri { get; set; }

        /// <remarks/>
        public string ProductName { get; set; }

        /// <remarks/>
        public string ProductVersion { get; set; }

        /// <remarks/>
        public string VDACeipCollectionPath { get; set; }

        /// <remarks/>
        [XmlArrayItemAttribute(IsNullable=false)]
        public Collector[] Collectors { get; set; }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Version { get; set; }

        private static Telemetry.Collection.RootNode instance;
        /// <summary>
        /// Gets an instance of the data point configuration
        /// </summary>
        public static RootNode Instance
        {
            get
            {
                if(instance == null)
                {
                    var configuration = new System.Xml.XmlDocument();
                    configuration.Load(System.IO.Path.Combine(
                        System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                        "DataPointsConfiguration\\CeipDataPoints.xml"));
                    XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Telemetry.Collection.RootNode));
                    instance = (Telemetry.Collection.RootNode)serializer.Deserialize(new System.Xml.XmlNodeReader(configuration));
                }
                return instance;
            }
        }

        public Collector GetCollector(CollectorID collectorId)
        {
            foreach(Collector collector in Collectors)
            {
                if(collector.Name == collectorId)
                {
                    return collector;
                }
            }
            return null;
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="DataPoints.xsd")]
    public class Collector {

        /// <remarks/>
        public CollectorID Name { get; set; }

        /// <remarks/>
        [XmlArrayItemAttribute(IsNullable=false)]
        public DataPoint[] DataPoints { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="DataPoints.xsd")]
    public class Parameter {

        /// <remarks/>
        public string Name { get; set; }

        /// <remarks/>
        public string Value { get; set; }
    }
}
