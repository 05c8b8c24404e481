/*
 * Advanced is value 0, so an unset Edition means Advanced.
 */
namespace Obrotro.StoreFront.Model.Roaming
{
  public enum Edition
  {
    Advanced,
    Enterprise
  }
}
