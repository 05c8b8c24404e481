namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
  /// <summary>
  /// The featured content type of this defined app group.
  /// </summary>
  public enum FeaturedAppContentType
  {
    /// <summary>
    /// Keyword is the zero value, so an unset field means Keyword.
    /// </summary>
    Keyword,
    Category,
    AppName
  }
}
