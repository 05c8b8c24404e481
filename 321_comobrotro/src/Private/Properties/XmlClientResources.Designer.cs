namespace Private.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class XmlClientResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal XmlClientResources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Private.Properties.XmlClientResources", typeof(XmlClientResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string ObrotroHttpStream_PooledSocketDestroyed {
            get {
                return ResourceManager.GetString("ObrotroHttpStream.PooledSocketDestroyed", resourceCulture);
            }
        }
        public static string CtxTransactionTransport_UnexpectedClosedConnection {
            get {
                return ResourceManager.GetString("CtxTransactionTransport.UnexpectedClosedConnection", resourceCulture);
            }
        }
        public static string STAClientImpl_AllSTAsFailed {
            get {
                return ResourceManager.GetString("STAClientImpl.AllSTAsFailed", resourceCulture);
            }
        }
        public static string STAClientImpl_BadTicket {
            get {
                return ResourceManager.GetString("STAClientImpl.BadTicket", resourceCulture);
            }
        }
        public static string STAClientImpl_InvalidSTAAddress {
            get {
                return ResourceManager.GetString("STAClientImpl.InvalidSTAAddress", resourceCulture);
            }
        }
        public static string STAClientImpl_STAFailed {
            get {
                return ResourceManager.GetString("STAClientImpl.STAFailed", resourceCulture);
            }
        }
        public static string STAClientImpl_V4TicketsNotSupported {
            get {
                return ResourceManager.GetString("STAClientImpl.V4TicketsNotSupported", resourceCulture);
            }
        }
        public static string TransactionStatusException_ChangePasswordConsistencyCheck {
            get {
                return ResourceManager.GetString("TransactionStatusException.ChangePasswordConsistencyCheck", resourceCulture);
            }
        }
        public static string TransactionStatusException_ChangePasswordFailed {
            get {
                return ResourceManager.GetString("TransactionStatusException.ChangePasswordFailed", resourceCulture);
            }
        }
        public static string TransactionStatusException_ChangePasswordNewInvalid {
            get {
                return ResourceManager.GetString("TransactionStatusException.ChangePasswordNewInvalid", resourceCulture);
            }
        }
        public static string TransactionStatusException_ChangePasswordOldInvalid {
            get {
                return ResourceManager.GetString("TransactionStatusException.ChangePasswordOldInvalid", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteAppHostUnreachable {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteAppHostUnreachable", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteErrorAccountDisabled {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorAccountDisabled", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteErrorAccountLockedOut {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorAccountLockedOut", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteErrorBadCredentials {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorBadCredentials", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteErrorCredentialsExpired {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorCredentialsExpired", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteErrorCredentialsMustChange {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorCredentialsMustChange", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteErrorInvalidLogonHours {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorInvalidLogonHours", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteErrorNoAlternateAddress {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorNoAlternateAddress", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteErrorUnspecified {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteErrorUnspecified", resourceCulture);
            }
        }
        public static string TransactionStatusException_CharlotteMFServerOverloaded {
            get {
                return ResourceManager.GetString("TransactionStatusException.CharlotteMFServerOverloaded", resourceCulture);
            }
        }
        public static string TransactionStatusException_ConnectionRefused {
            get {
                return ResourceManager.GetString("TransactionStatusException.ConnectionRefused", resourceCulture);
            }
        }
        public static string TransactionStatusException_IMAError {
            get {
                return ResourceManager.GetString("TransactionStatusException.IMAError", resourceCulture);
            }
        }
        public static string TransactionStatusException_NoAvailableWorkstation {
            get {
                return ResourceManager.GetString("TransactionStatusException.NoAvailableWorkstation", resourceCulture);
            }
        }
        public static string TransactionStatusException_NotLicensed {
            get {
                return ResourceManager.GetString("TransactionStatusException.NotLicensed", resourceCulture);
            }
        }
        public static string TransactionStatusException_NotRegistered {
            get {
                return ResourceManager.GetString("TransactionStatusException.NotRegistered", resourceCulture);
            }
        }
        public static string TransactionStatusException_OperationNotSupported {
            get {
                return ResourceManager.GetString("TransactionStatusException.OperationNotSupported", resourceCulture);
            }
        }
        public static string TransactionStatusException_ServerTimedOut {
            get {
                return ResourceManager.GetString("TransactionStatusException.ServerTimedOut", resourceCulture);
            }
        }
        public static string TransactionStatusException_SidEnumerationDenied {
            get {
                return ResourceManager.GetString("TransactionStatusException.SidEnumerationDenied", resourceCulture);
            }
        }
        public static string TransactionStatusException_SidEnumerationFailed {
            get {
                return ResourceManager.GetString("TransactionStatusException.SidEnumerationFailed", resourceCulture);
            }
        }
        public static string TransactionStatusException_TicketingDisabled {
            get {
                return ResourceManager.GetString("TransactionStatusException.TicketingDisabled", resourceCulture);
            }
        }
        public static string TransactionStatusException_UnsupportedAddressType {
            get {
                return ResourceManager.GetString("TransactionStatusException.UnsupportedAddressType", resourceCulture);
            }
        }
        public static string TransactionStatusException_UserNotFound {
            get {
                return ResourceManager.GetString("TransactionStatusException.UserNotFound", resourceCulture);
            }
        }
        public static string TransactionStatusException_WorkspaceControlNotTrusted {
            get {
                return ResourceManager.GetString("TransactionStatusException.WorkspaceControlNotTrusted", resourceCulture);
            }
        }
        public static string TransactionStatusException_WorkstationInMaintenance {
            get {
                return ResourceManager.GetString("TransactionStatusException.WorkstationInMaintenance", resourceCulture);
            }
        }
        public static string TransactionStatusException_WorkstationInMaintenancePowerOff {
            get {
                return ResourceManager.GetString("TransactionStatusException.WorkstationInMaintenancePowerOff", resourceCulture);
            }
        }
        public static string WireException_BadCharlotteSyntax {
            get {
                return ResourceManager.GetString("WireException.BadCharlotteSyntax", resourceCulture);
            }
        }
        public static string WireException_BadHTTPSyntax {
            get {
                return ResourceManager.GetString("WireException.BadHTTPSyntax", resourceCulture);
            }
        }
        public static string WireException_CapabilityNotSupported {
            get {
                return ResourceManager.GetString("WireException.CapabilityNotSupported", resourceCulture);
            }
        }
        public static string WireException_CharlotteErrorBadRequest {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorBadRequest", resourceCulture);
            }
        }
        public static string WireException_CharlotteErrorNoServerAvailable {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorNoServerAvailable", resourceCulture);
            }
        }
        public static string WireException_CharlotteErrorOther {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorOther", resourceCulture);
            }
        }
        public static string WireException_CharlotteErrorParserError {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorParserError", resourceCulture);
            }
        }
        public static string WireException_CharlotteErrorServiceUnavailable {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorServiceUnavailable", resourceCulture);
            }
        }
        public static string WireException_CharlotteErrorVersionMismatch {
            get {
                return ResourceManager.GetString("WireException.CharlotteErrorVersionMismatch", resourceCulture);
            }
        }
        public static string WireException_ConnectionFailedSsl {
            get {
                return ResourceManager.GetString("WireException.ConnectionFailedSsl", resourceCulture);
            }
        }
        public static string WireException_ConnectionRefused {
            get {
                return ResourceManager.GetString("WireException.ConnectionRefused", resourceCulture);
            }
        }
        public static string WireException_HttpErrorPacket {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket", resourceCulture);
            }
        }
        public static string WireException_HttpErrorPacket404 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket404", resourceCulture);
            }
        }
        public static string WireException_HttpErrorPacket405 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket405", resourceCulture);
            }
        }
        public static string WireException_HttpErrorPacket406 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket406", resourceCulture);
            }
        }
        public static string WireException_HttpErrorPacket409 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket409", resourceCulture);
            }
        }
        public static string WireException_HttpErrorPacket411 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket411", resourceCulture);
            }
        }
        public static string WireException_HttpErrorPacket413 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket413", resourceCulture);
            }
        }
        public static string WireException_HttpErrorPacket503 {
            get {
                return ResourceManager.GetString("WireException.HttpErrorPacket503", resourceCulture);
            }
        }
        public static string WireException_NFuseServerLowerVersion {
            get {
                return ResourceManager.GetString("WireException.NFuseServerLowerVersion", resourceCulture);
            }
        }
        public static string WireException_PrematurePacketEnd {
            get {
                return ResourceManager.GetString("WireException.PrematurePacketEnd", resourceCulture);
            }
        }
        public static string WireException_ServerReadError {
            get {
                return ResourceManager.GetString("WireException.ServerReadError", resourceCulture);
            }
        }
        public static string WireException_ServerReadErrorSsl {
            get {
                return ResourceManager.GetString("WireException.ServerReadErrorSsl", resourceCulture);
            }
        }
        public static string WireException_ServerWriteError {
            get {
                return ResourceManager.GetString("WireException.ServerWriteError", resourceCulture);
            }
        }
        public static string WireException_SocksErrorGeneralError {
            get {
                return ResourceManager.GetString("WireException.SocksErrorGeneralError", resourceCulture);
            }
        }
        public static string WireException_SslErrorGeneralError {
            get {
                return ResourceManager.GetString("WireException.SslErrorGeneralError", resourceCulture);
            }
        }
        public static string WireException_UnknownHost {
            get {
                return ResourceManager.GetString("WireException.UnknownHost", resourceCulture);
            }
        }
        public static string WireException_UnknownRelayServer {
            get {
                return ResourceManager.GetString("WireException.UnknownRelayServer", resourceCulture);
            }
        }
        public static string WireException_XmlParserErrorBadXml {
            get {
                return ResourceManager.GetString("WireException.XmlParserErrorBadXml", resourceCulture);
            }
        }
        public static string WireException_XmlParserErrorGeneric {
            get {
                return ResourceManager.GetString("WireException.XmlParserErrorGeneric", resourceCulture);
            }
        }
    }
}
