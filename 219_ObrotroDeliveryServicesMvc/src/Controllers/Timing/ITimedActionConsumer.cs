using System;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Timing {
  /// <summary>
  /// Implemented by controllers that want to be told how long each action took.
  /// </summary>
  public interface ITimedActionConsumer  {
      /// <summary>
      /// Called to inform the consumer how long the named action took to complete
      /// </summary>
      void TimedActionOccurred(TimeSpan duration, ControllerContext controllerContext, string actionName);
  }
}
