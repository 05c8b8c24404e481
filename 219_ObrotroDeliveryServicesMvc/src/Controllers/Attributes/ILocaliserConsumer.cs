using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {

  /// <summary>
  /// Used to tell the framework localisation works for this controller
  /// </summary>
  public interface ILocaliserConsumer {
    /// <summary>
    /// Set by LocaliserConsumerAttribute before the action runs, from the request's preferred
    /// languages.
    /// </summary>
    ILocaliser Localiser { get; set; }
  }
}
