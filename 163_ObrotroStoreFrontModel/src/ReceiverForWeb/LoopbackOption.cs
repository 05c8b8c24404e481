/*
 * On is value 0, so an unset LoopbackOption means On.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
  public enum LoopbackOption
  {
    On,
    Off,
    OnUsingHttp
  }
}
