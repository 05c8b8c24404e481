namespace com.obrotro.wing.types
{
  /// <summary>
  /// A file type an application opens: its name, extensions, MIME types and how it is associated.
  /// </summary>
  public class FileType
  {
    public FileType(string name, bool isDefault, bool overwrite, string description, string parameters, string[] supportedExtensions, string[] supportedMimeTypes)
    {
      this.Name = name;
      this.IsDefault = isDefault;
      this.Overwrite = overwrite;
      this.Description = description;
      this.Parameters = parameters;
      this.SupportedExtensions = supportedExtensions;
      this.SupportedMimeTypes = supportedMimeTypes;
    }

    public string Name { get; private set; }

    public bool IsDefault { get; private set; }

    public bool Overwrite { get; private set; }

    public string Description { get; private set; }

    public string Parameters { get; private set; }

    public string[] SupportedExtensions { get; private set; }

    public string[] SupportedMimeTypes { get; private set; }

    /// <summary>True when the type lists the extension (case ignored).</summary>
    public bool supportsExtension(string extension)
    {
      return this.SupportedExtensions != null && System.Array.Exists(this.SupportedExtensions, e => string.Equals(e, extension, System.StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>True when the type lists the MIME type (case ignored).</summary>
    public bool supportsMimeType(string mimeType)
    {
      return this.SupportedMimeTypes != null && System.Array.Exists(this.SupportedMimeTypes, m => string.Equals(m, mimeType, System.StringComparison.OrdinalIgnoreCase));
    }
  }
}
