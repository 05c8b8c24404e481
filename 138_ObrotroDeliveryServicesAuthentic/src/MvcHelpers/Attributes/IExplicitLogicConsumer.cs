/*
 * Lets a controller receive the IExplicit instance that ExplicitLogicConsumerAttribute assigns
 * before each action.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes
{
  public interface IExplicitLogicConsumer
  {
    IExplicit ExplicitLogic { get; set; }
  }
}
