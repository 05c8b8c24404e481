namespace Telemetry.Collection {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DataPoints.xsd")]
    public enum CollectorID {
        
        PowerShell,


    }
}
