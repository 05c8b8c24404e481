/*
 * Holds localisation keys for the forms protocol, each prefixed with the bundle name and a colon,
 * for example "FormsProtocol:MessageConfirmButtonText".
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol
{
  public static class FormsProtocolMessages
  {
    public static readonly string BaseName = "FormsProtocol";
    /// <summary>
    /// Static initialisers run in declaration order, so BaseName is set before it is used here.
    /// </summary>
    public static readonly string ResourceBundle = BaseName + ":";

    public static readonly string ClientDoesNotMeetMinimumRequirementsKey = ResourceBundle + "ClientDoesNotMeetMinimumRequirements";

    public static readonly string MessageConfirmButtonTextKey = ResourceBundle + "MessageConfirmButtonText";

    public static readonly string FailureToCreateformKey = ResourceBundle + "FailureToCreateForm";
  }
}
