using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Authentication.SAML20
{
  /// <summary>
  /// Represents a Identity provider signing certificate - nothing more than the id. Must not be editable.
  /// Certificate files are added automatically to the store.
  /// </summary>
  public class Certificate : IConfigObject
  {
    public string Id { get; private set; } // Unique on the certificate collection.

    /// <summary>
    /// The id can only be set here. Clone and ToString both depend on it.
    /// </summary>
    public Certificate(string id)
    {
      this.Id = id;
    }

    /// <summary>
    /// Clones the certificate with the same id.
    /// </summary>
    /// <returns></returns>
    public Certificate Clone()
    {
      // An id is all this type holds, so the copy carries nothing else.
      return new Certificate(this.Id);
    }

    /// <summary>
    /// Helper function for outputting the type in the dialog selection controls.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Returns null when the id is null. Selection controls show the id text as it is.
      return this.Id;
    }
  }
}
