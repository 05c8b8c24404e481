/*
 * Holds an address response as public fields for code that reads and writes messages through the
 * XmlMessage interface. Values reach the message by name through one of three setField overloads
 * chosen by kind. The three flags go through the bool overload and RetryDelayHint through the int
 * overload. Every other field, including nested message objects and single array items, goes
 * through the object overload. The matching getters read the same names back, and the static
 * descriptor table, indexed by XML tag in fieldLookup, pairs each field with a FieldType matching
 * the overload that handles it.
 */
namespace NFuseProtocol
{
  using System;
  using System.Collections.Generic;
  using com.obrotro.xml.rt;

  public sealed class TResponseAddress : BaseXmlMessage, XmlMessage
  {
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    /// <summary>
    /// This stays 0 when no value is set, so getIntField cannot tell an absent hint from an
    /// explicit 0.
    /// </summary>
    public int RetryDelayHint;
    public string RetryReason;
    public string RetryKey;
    public string SessionSharingKey;
    public TServerAddress[] ServerAddress;
    public string ServerType;
    public TUDPAddress UDPAddress;
    public string ConnectionType;
    public string ClientType;
    public string TicketTag;
    public string DisconnectedSession;
    public TSSLRelayAddress SSLRelayAddress;
    public string FarmLoadHint;
    public TCGPAddress CGPAddress;
    public string WebSocketPort;
    public string Ticket;
    public string LaunchRef;
    public string LeasingStatus;
    public string ZoneUid;
    public string ZoneName;
    public string VdaAuthInfo;
    /// <summary>
    /// These three flags default to false, so an absent flag reads the same as an explicit false.
    /// </summary>
    public bool RendezvousEnabled;
    public bool AppProtectionScreenCaptureRequired;
    public bool AppProtectionKeyLoggingRequired;

    public TResponseAddress()
    {
    }

    public FieldDescriptor[] Fields => TResponseAddress.fields;

    public Dictionary<string, FieldDescriptor> FieldLookup => TResponseAddress.fieldLookup;

    /// <summary>
    /// Only the three flags are accepted here; any other name, including the string and struct
    /// fields, returns false. Names compare ordinally and case-sensitively, so a name that differs
    /// only in case is rejected too.
    /// </summary>
    public bool setField(string fieldName, bool value)
    {
      if ("RendezvousEnabled".Equals(fieldName))
      {
        this.RendezvousEnabled = value;
        return true;
      }
      if ("AppProtectionScreenCaptureRequired".Equals(fieldName))
      {
        this.AppProtectionScreenCaptureRequired = value;
        return true;
      }
      if (!"AppProtectionKeyLoggingRequired".Equals(fieldName))
        return false;
      this.AppProtectionKeyLoggingRequired = value;
      return true;
    }

    /// <summary>
    /// RetryDelayHint is the only int field, and every other name returns false. Any int is stored
    /// unchanged, negatives included, since nothing here checks the range.
    /// </summary>
    public bool setField(string fieldName, int value)
    {
      if (!"RetryDelayHint".Equals(fieldName))
        return false;
      this.RetryDelayHint = value;
      return true;
    }

    /// <summary>
    /// This covers the 24 string, struct and array fields. The three flags and RetryDelayHint are
    /// not matched, so a boxed flag or number passed here returns false instead of being set. A
    /// value of the wrong runtime type throws InvalidCastException, and null is stored as null.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if ("ErrorId".Equals(fieldName))
      {
        this.ErrorId = (string) value;
        return true;
      }
      if ("BrowserError".Equals(fieldName))
      {
        this.BrowserError = (string) value;
        return true;
      }
      if ("MPSError".Equals(fieldName))
      {
        this.MPSError = (TMPSError) value;
        return true;
      }
      if ("RemedyHint".Equals(fieldName))
      {
        // Repeated hints arrive one string per call and go to the helper together with the array
        // by ref, so the helper can replace the array the message holds.
        BaseXmlMessage.ExtendArray<string>(ref this.RemedyHint, (string) value);
        return true;
      }
      if ("RetryReason".Equals(fieldName))
      {
        this.RetryReason = (string) value;
        return true;
      }
      if ("RetryKey".Equals(fieldName))
      {
        this.RetryKey = (string) value;
        return true;
      }
      if ("SessionSharingKey".Equals(fieldName))
      {
        this.SessionSharingKey = (string) value;
        return true;
      }
      if ("ServerAddress".Equals(fieldName))
      {
        // Each TServerAddress comes in through its own call, so a response with several addresses
        // takes one setField per address.
        BaseXmlMessage.ExtendArray<TServerAddress>(ref this.ServerAddress, (TServerAddress) value);
        return true;
      }
      if ("ServerType".Equals(fieldName))
      {
        this.ServerType = (string) value;
        return true;
      }
      if ("UDPAddress".Equals(fieldName))
      {
        this.UDPAddress = (TUDPAddress) value;
        return true;
      }
      if ("ConnectionType".Equals(fieldName))
      {
        this.ConnectionType = (string) value;
        return true;
      }
      if ("ClientType".Equals(fieldName))
      {
        this.ClientType = (string) value;
        return true;
      }
      if ("TicketTag".Equals(fieldName))
      {
        this.TicketTag = (string) value;
        return true;
      }
      if ("DisconnectedSession".Equals(fieldName))
      {
        this.DisconnectedSession = (string) value;
        return true;
      }
      if ("SSLRelayAddress".Equals(fieldName))
      {
        this.SSLRelayAddress = (TSSLRelayAddress) value;
        return true;
      }
      if ("FarmLoadHint".Equals(fieldName))
      {
        this.FarmLoadHint = (string) value;
        return true;
      }
      if ("CGPAddress".Equals(fieldName))
      {
        this.CGPAddress = (TCGPAddress) value;
        return true;
      }
      // The port is kept as text, and nothing here parses or range-checks it.
      if ("WebSocketPort".Equals(fieldName))
      {
        this.WebSocketPort = (string) value;
        return true;
      }
      if ("Ticket".Equals(fieldName))
      {
        this.Ticket = (string) value;
        return true;
      }
      if ("LaunchRef".Equals(fieldName))
      {
        this.LaunchRef = (string) value;
        return true;
      }
      if ("LeasingStatus".Equals(fieldName))
      {
        this.LeasingStatus = (string) value;
        return true;
      }
      if ("ZoneUid".Equals(fieldName))
      {
        this.ZoneUid = (string) value;
        return true;
      }
      if ("ZoneName".Equals(fieldName))
      {
        this.ZoneName = (string) value;
        return true;
      }
      // The last name is tested in negated form, so any name not matched by this point returns
      // false.
      if (!"VdaAuthInfo".Equals(fieldName))
        return false;
      this.VdaAuthInfo = (string) value;
      return true;
    }

    /// <summary>
    /// Reads the three flags by name. A name for any other field, string ones included, throws
    /// ArgumentException rather than returning false.
    /// </summary>
    public bool getBooleanField(string fieldName)
    {
      if ("RendezvousEnabled".Equals(fieldName))
        return this.RendezvousEnabled;
      if ("AppProtectionScreenCaptureRequired".Equals(fieldName))
        return this.AppProtectionScreenCaptureRequired;
      if ("AppProtectionKeyLoggingRequired".Equals(fieldName))
        return this.AppProtectionKeyLoggingRequired;
      throw new ArgumentException();
    }

    /// <summary>
    /// Every name except RetryDelayHint throws, so this getter fits only the descriptor whose
    /// FieldType is UM_INT.
    /// </summary>
    public int getIntField(string fieldName)
    {
      if ("RetryDelayHint".Equals(fieldName))
        return this.RetryDelayHint;
      throw new ArgumentException();
    }

    /// <summary>
    /// No field here is an int array, so this throws for every name.
    /// </summary>
    public int[] getIntArrayField(string fieldName) => throw new ArgumentException();

    /// <summary>
    /// This mirrors the 24 names of the object setField. Array fields return the message's own
    /// array, and a field never set returns null. An unknown name throws ArgumentException.
    /// </summary>
    public object getObjectField(string fieldName)
    {
      if ("ErrorId".Equals(fieldName))
        return (object) this.ErrorId;
      if ("BrowserError".Equals(fieldName))
        return (object) this.BrowserError;
      if ("MPSError".Equals(fieldName))
        return (object) this.MPSError;
      if ("RemedyHint".Equals(fieldName))
        return (object) this.RemedyHint;
      if ("RetryReason".Equals(fieldName))
        return (object) this.RetryReason;
      if ("RetryKey".Equals(fieldName))
        return (object) this.RetryKey;
      if ("SessionSharingKey".Equals(fieldName))
        return (object) this.SessionSharingKey;
      if ("ServerAddress".Equals(fieldName))
        return (object) this.ServerAddress;
      if ("ServerType".Equals(fieldName))
        return (object) this.ServerType;
      if ("UDPAddress".Equals(fieldName))
        return (object) this.UDPAddress;
      if ("ConnectionType".Equals(fieldName))
        return (object) this.ConnectionType;
      if ("ClientType".Equals(fieldName))
        return (object) this.ClientType;
      if ("TicketTag".Equals(fieldName))
        return (object) this.TicketTag;
      if ("DisconnectedSession".Equals(fieldName))
        return (object) this.DisconnectedSession;
      if ("SSLRelayAddress".Equals(fieldName))
        return (object) this.SSLRelayAddress;
      if ("FarmLoadHint".Equals(fieldName))
        return (object) this.FarmLoadHint;
      if ("CGPAddress".Equals(fieldName))
        return (object) this.CGPAddress;
      if ("WebSocketPort".Equals(fieldName))
        return (object) this.WebSocketPort;
      if ("Ticket".Equals(fieldName))
        return (object) this.Ticket;
      if ("LaunchRef".Equals(fieldName))
        return (object) this.LaunchRef;
      if ("LeasingStatus".Equals(fieldName))
        return (object) this.LeasingStatus;
      if ("ZoneUid".Equals(fieldName))
        return (object) this.ZoneUid;
      if ("ZoneName".Equals(fieldName))
        return (object) this.ZoneName;
      if ("VdaAuthInfo".Equals(fieldName))
        return (object) this.VdaAuthInfo;
      throw new ArgumentException();
    }

    /// <summary>
    /// There are 28 descriptors, one per public field, in declaration order. The struct and
    /// struct-array kinds pair with UM_CURRENT_ELEMENT_NAME, and every other kind pairs with
    /// UM_TEXT_VALUE. A name listed here but absent from the matching setField overload would be
    /// rejected with false there, and with an exception by the getter.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[28]
    {
      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("RetryDelayHint", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("RetryReason", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("RetryKey", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("SessionSharingKey", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("ServerAddress", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("ServerType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("UDPAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("ConnectionType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("ClientType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("TicketTag", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("DisconnectedSession", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("SSLRelayAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("FarmLoadHint", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("CGPAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("WebSocketPort", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("LaunchRef", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("ZoneUid", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("ZoneName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("VdaAuthInfo", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("RendezvousEnabled", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("AppProtectionScreenCaptureRequired", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("AppProtectionKeyLoggingRequired", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE)
    };
    /// <summary>
    /// This is built from fields, so it must stay declared after it; static initializers run top to
    /// bottom, and reordering would pass null to ToDictionary. A duplicate XmlTag would make
    /// ToDictionary throw while the type initializes.
    /// </summary>
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup = System.Linq.Enumerable.ToDictionary<FieldDescriptor, string>((IEnumerable<FieldDescriptor>) TResponseAddress.fields, (Func<FieldDescriptor, string>) (field => field.XmlTag));
  }
}
