using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// This class represents access to a farm conditional on the completion of some action.
  /// </summary>
  [Serializable]
  public class AccessConditions
  {
    /// <summary>
    ///  Wing Constructor 
    /// </summary>
    /// <param name="sessionId"> Session ID</param>
    /// <param name="conditions"> Conditions</param>
    /// <param name="farmName"> Farm name</param>
    /// <param name="farmId"> Farm ID</param>
    public AccessConditions(String sessionId, List<String> conditions, String farmName, String farmId)
    {
      // The list is stored by reference, so later changes by the caller show through Conditions.
      // Every argument may be null.
      this.SessionId = sessionId;
      this.Conditions = conditions;
      this.FarmName = farmName;
      this.FarmId = farmId;
    }

    /// <summary> SDK Session ID </summary>
    public String SessionId { get; private set; }

    /// <summary> List of conditions </summary>
    public List<String> Conditions { get; private set; }

    /// <summary> Name of Farm.  Used if ServerFarmID is not available </summary>
    public String FarmName { get; private set; }

    /// <summary>
    /// No summary given. Per the FarmName comment, FarmName is used when an ID is not available.
    /// </summary>
    public String FarmId { get; private set; }

    /// <summary>Concatenates all the information into a string</summary>
    public override string ToString()
    {
      // Conditions are rendered with ToArrayString using a comma separator.
      String formatString = String.Format("session id: '{0}' farm name : '{1}' farm id: '{2}', conditions: '{3}'",
        this.SessionId, this.FarmName, this.FarmId, this.Conditions.ToArrayString<String>(","));
      return formatString; 
    }
  }
}
