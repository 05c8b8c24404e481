namespace com.obrotro.wing.types
{
  /// <summary>
  /// A file type an application opens: its name, extension, MIME type and how it is associated.
  /// </summary>
  public class FileType
  {
    public FileType(string name, bool isDefault, bool overwrite, string description, string parameters, string fileExtension, string mimeType)
    {
      this.Name = name;
      this.IsDefault = isDefault;
      this.Overwrite = overwrite;
      this.Description = description;
      this.Parameters = parameters;
      this.FileExtension = fileExtension;
      this.MimeType = mimeType;
    }

    public string Name { get; private set; }

    public bool IsDefault { get; private set; }

    public bool Overwrite { get; private set; }

    public string Description { get; private set; }

    public string Parameters { get; private set; }

    public string FileExtension { get; private set; }

    public string MimeType { get; private set; }
  }
}
