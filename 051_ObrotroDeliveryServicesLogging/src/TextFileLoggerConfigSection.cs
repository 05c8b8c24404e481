namespace Obrotro.DeliveryServices.Logging
{
    using System.Configuration;

    /// <summary>
    /// Used for configuring the text file logger
    /// </summary>
    public class TextFileLoggerConfigSection : ConfigurationSection
    {
        /// <summary>
        /// The file name element
        /// </summary>
        public const string FileNameElement = "fileName";

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        [ConfigurationProperty(FileNameElement, IsRequired = true, IsKey = false)]
        public string FileName
        {
            // IsRequired makes the loader reject a section that lacks the attribute, but an empty
            // value reaches the logger constructor, which throws.
            get { return this[FileNameElement] as string; }
            set { this[FileNameElement] = value; }
        }
    }
}
