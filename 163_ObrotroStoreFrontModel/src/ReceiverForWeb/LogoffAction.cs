/*
 * Disconnect is value 0, so it is the default LogoffAction.
 */
namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
  public enum LogoffAction
  {
    Disconnect,
    Terminate,
    None,
    DoNothing,
    RedirectToPostLogoffPage
  }
}
