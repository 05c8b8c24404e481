namespace ScoutUtil.lvdaService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.Runtime.Serialization.DataContractAttribute(Name="getXDCollectResult", Namespace="http://service.xdgpowershell.example/")]
    [System.SerializableAttribute()]
    public partial class getXDCollectResult : object, System.Runtime.Serialization.IExtensibleDataObject {

        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ScoutUtil.lvdaService.getXDCollectResultBody BodyField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public ScoutUtil.lvdaService.getXDCollectResultBody Body {
            get {
                return this.BodyField;
            }
            set {
                this.BodyField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.Runtime.Serialization.DataContractAttribute(Name="getXDCollectResult", Namespace="http://service.xdgpowershell.example/")]
    [System.SerializableAttribute()]
    public partial class getXDCollectResultBody : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] @returnField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] @return {
            get {
                return this.@returnField;
            }
            set {
                this.@returnField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.Runtime.Serialization.DataContractAttribute(Name="getXDCollectResultResponse", Namespace="http://service.xdgpowershell.example/")]
    [System.SerializableAttribute()]
    public partial class getXDCollectResultResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ScoutUtil.lvdaService.getXDCollectResultResponseBody BodyField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public ScoutUtil.lvdaService.getXDCollectResultResponseBody Body {
            get {
                return this.BodyField;
            }
            set {
                this.BodyField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.Runtime.Serialization.DataContractAttribute(Name="getXDCollectResultResponse", Namespace="http://service.xdgpowershell.example/")]
    [System.SerializableAttribute()]
    public partial class getXDCollectResultResponseBody : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] @returnField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] @return {
            get {
                return this.@returnField;
            }
            set {
                this.@returnField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.Runtime.Serialization.DataContractAttribute(Name="invokeXDCollectScript", Namespace="http://service.xdgpowershell.example/")]
    [System.SerializableAttribute()]
    public partial class invokeXDCollectScript : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ScoutUtil.lvdaService.invokeXDCollectScriptBody BodyField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public ScoutUtil.lvdaService.invokeXDCollectScriptBody Body {
            get {
                return this.BodyField;
            }
            set {
                this.BodyField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.Runtime.Serialization.DataContractAttribute(Name="invokeXDCollectScript", Namespace="http://service.xdgpowershell.example/")]
    [System.SerializableAttribute()]
    public partial class invokeXDCollectScriptBody : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string arg0Field;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string arg0 {
            get {
                return this.arg0Field;
            }
            set {
                this.arg0Field = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.Runtime.Serialization.DataContractAttribute(Name="invokeXDCollectScriptResponse", Namespace="http://service.xdgpowershell.example/")]
    [System.SerializableAttribute()]
    public partial class invokeXDCollectScriptResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ScoutUtil.lvdaService.invokeXDCollectScriptResponseBody BodyField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public ScoutUtil.lvdaService.invokeXDCollectScriptResponseBody Body {
            get {
                return this.BodyField;
            }
            set {
                this.BodyField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.Runtime.Serialization.DataContractAttribute(Name="invokeXDCollectScriptResponse", Namespace="http://service.xdgpowershell.example/")]
    [System.SerializableAttribute()]
    public partial class invokeXDCollectScriptResponseBody : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string @returnField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return {
            get {
                return this.@returnField;
            }
            set {
                this.@returnField = value;
            }
        }
    }
}

namespace ScoutUtil.lvdaService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.xdgpowershell.example/", ConfigurationName="lvdaService.TelemetryService")]
    public interface TelemetryService {
        
        // CODEGEN: Generating message contract since the operation getXDCollectResult is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://service.xdgpowershell.example/TelemetryService/getXDCollectResultRequest", ReplyAction="http://service.xdgpowershell.example/TelemetryService/getXDCollectResultResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        getXDCollectResultResponse getXDCollectResult(getXDCollectResult request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.xdgpowershell.example/TelemetryService/getXDCollectResultRequest", ReplyAction="http://service.xdgpowershell.example/TelemetryService/getXDCollectResultResponse")]
        System.Threading.Tasks.Task<getXDCollectResultResponse> getXDCollectResultAsync(getXDCollectResult request);
        
        // CODEGEN: Generating message contract since the operation invokeXDCollectScript is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://service.xdgpowershell.example/TelemetryService/invokeXDCollectScriptRequ" +
            "est", ReplyAction="http://service.xdgpowershell.example/TelemetryService/invokeXDCollectScriptRespo" +
            "nse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        invokeXDCollectScriptResponse invokeXDCollectScript(invokeXDCollectScript request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://service.xdgpowershell.example/TelemetryService/invokeXDCollectScriptRequ" +
            "est", ReplyAction="http://service.xdgpowershell.example/TelemetryService/invokeXDCollectScriptRespo" +
            "nse")]
        System.Threading.Tasks.Task<invokeXDCollectScriptResponse> invokeXDCollectScriptAsync(invokeXDCollectScript request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface TelemetryServiceChannel : ScoutUtil.lvdaService.TelemetryService, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TelemetryServiceClient : System.ServiceModel.ClientBase<ScoutUtil.lvdaService.TelemetryService>, ScoutUtil.lvdaService.TelemetryService {
        
        public TelemetryServiceClient() {
        }
        
        public TelemetryServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TelemetryServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TelemetryServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TelemetryServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ScoutUtil.lvdaService.getXDCollectResultResponse ScoutUtil.lvdaService.TelemetryService.getXDCollectResult(ScoutUtil.lvdaService.getXDCollectResult request) {
            return base.Channel.getXDCollectResult(request);
        }
        
        public byte[] getXDCollectResult() {
            ScoutUtil.lvdaService.getXDCollectResult inValue = new ScoutUtil.lvdaService.getXDCollectResult();
            inValue.Body = new ScoutUtil.lvdaService.getXDCollectResultBody();
            ScoutUtil.lvdaService.getXDCollectResultResponse retVal = ((ScoutUtil.lvdaService.TelemetryService)(this)).getXDCollectResult(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ScoutUtil.lvdaService.getXDCollectResultResponse> ScoutUtil.lvdaService.TelemetryService.getXDCollectResultAsync(ScoutUtil.lvdaService.getXDCollectResult request) {
            return base.Channel.getXDCollectResultAsync(request);
        }
        
        public System.Threading.Tasks.Task<ScoutUtil.lvdaService.getXDCollectResultResponse> getXDCollectResultAsync() {
            ScoutUtil.lvdaService.getXDCollectResult inValue = new ScoutUtil.lvdaService.getXDCollectResult();
            inValue.Body = new ScoutUtil.lvdaService.getXDCollectResultBody();
            return ((ScoutUtil.lvdaService.TelemetryService)(this)).getXDCollectResultAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ScoutUtil.lvdaService.invokeXDCollectScriptResponse ScoutUtil.lvdaService.TelemetryService.invokeXDCollectScript(ScoutUtil.lvdaService.invokeXDCollectScript request) {
            return base.Channel.invokeXDCollectScript(request);
        }
        
        public string invokeXDCollectScript(string arg0) {
            ScoutUtil.lvdaService.invokeXDCollectScript inValue = new ScoutUtil.lvdaService.invokeXDCollectScript();
            inValue.Body = new ScoutUtil.lvdaService.invokeXDCollectScriptBody();
            inValue.Body.arg0 = arg0;
            ScoutUtil.lvdaService.invokeXDCollectScriptResponse retVal = ((ScoutUtil.lvdaService.TelemetryService)(this)).invokeXDCollectScript(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ScoutUtil.lvdaService.invokeXDCollectScriptResponse> ScoutUtil.lvdaService.TelemetryService.invokeXDCollectScriptAsync(ScoutUtil.lvdaService.invokeXDCollectScript request) {
            return base.Channel.invokeXDCollectScriptAsync(request);
        }
        
        public System.Threading.Tasks.Task<ScoutUtil.lvdaService.invokeXDCollectScriptResponse> invokeXDCollectScriptAsync(string arg0) {
            ScoutUtil.lvdaService.invokeXDCollectScript inValue = new ScoutUtil.lvdaService.invokeXDCollectScript();
            inValue.Body = new ScoutUtil.lvdaService.invokeXDCollectScriptBody();
            inValue.Body.arg0 = arg0;
            return ((ScoutUtil.lvdaService.TelemetryService)(this)).invokeXDCollectScriptAsync(inValue);
        }
    }
}
