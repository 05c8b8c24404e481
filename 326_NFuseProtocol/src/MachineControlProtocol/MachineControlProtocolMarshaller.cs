/*
 * Gives the XML runtime the fixed names for this protocol's documents: a DTD name, a document name
 * and the eleven element tags it knows. Each override returns a static value, so every instance
 * reports the same strings whatever version numbers it was built with.
 */
using System;
using com.obrotro.xml.rt;
namespace MachineControlProtocol {
  public sealed class MachineControlProtocolMarshaller : XmlMarshall{

    /// <summary>
    /// Versions pass straight to the base class; nothing in this class reads them.
    /// </summary>
    public MachineControlProtocolMarshaller(Int32 sendVersionMajor, Int32 sendVersionMinor) : base(sendVersionMajor, sendVersionMinor) { }

    public MachineControlProtocolMarshaller() : base() { }

      private static readonly String DTD = "MachineControl.dtd";

      private static readonly String DocumentName = "MachineControlProtocol";

      private static readonly String[] XmlTag = {
              "ResponseError",
              "ErrorValue",
              "ResponsePowerOffMachine",
              "RequestPowerOffMachine",
              "SessionContext",
              "SessionContextEntry",
              "Credentials",
              "Domain",
              "Password",
              "ID",
              "ClientAddress"
          };

    public override String getDTDName() {
      return DTD;
    }

    public override String getDocumentName() {
      return DocumentName;
    }

    public override String[] getXmlTags() {
      return XmlTag;
    }
  }
}
