using System.Collections.Specialized;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms
{
  /// <summary>
  /// Generic extensions for utilities that are useful in FormsProtocol
  /// </summary>
  public static class FormsExtensions
  {
    /// <summary>
    /// This method should be used to determine if a field was set in the response by editing the response form.
    /// </summary>
    /// <param name="map">Name collection containing the response to perform the look up on</param>
    /// <param name="fieldId">the field id to lookup in the name value collection</param>
    /// <returns>If the field id is present</returns>
    public static bool IsFieldPresent(this NameValueCollection map, string fieldId)
    {
      // Presence means the key exists with a non-null value. An empty value still counts as
      // present, so a posted empty button value works.
      string formValue = map[fieldId];
      if (formValue == null)
      {
        return false;
      }
      return true;
    }
  }
}
