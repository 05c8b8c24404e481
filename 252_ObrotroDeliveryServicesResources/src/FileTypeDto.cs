using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Represents a file type that a resource can open.
    /// </summary>
    [Serializable]
    public class FileTypeDto : ICloneable
    {
        /// <summary>
        /// The two lists are copied through CopyUtilities.CloneList, and the other members are
        /// immutable strings or nullable values, so the clone can be changed without affecting the
        /// source.
        /// </summary>
        public Object Clone()
        {
            return new FileTypeDto
            {
                IsDefault = IsDefault,
                Name = Name,
                Description = Description, 
                MimeTypes = CopyUtilities.CloneList(MimeTypes),
                FileExtensions = CopyUtilities.CloneList(FileExtensions), 
                Parameters = Parameters
            };
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [XmlElement("name", Order = 1)]
        public string Name { get; set; }

        /// <summary>
        ///     Whether the Name is specified.
        /// </summary>
        [XmlIgnore]
        public bool NameSpecified
        {
            // A null Name leaves out the name element.
            get { return Name != null; }
        }

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [XmlElement("description", Order = 2)]
        public string Description { get; set; }

        /// <summary>
        ///     Whether the Description is specified.
        /// </summary>
        [XmlIgnore]
        public bool DescriptionSpecified
        {
            // A null Description leaves out the description element.
            get { return Description != null; }
        }

        /// <summary>
        ///     Gets or sets the file extensions.
        /// </summary>
        /// <value>The file extensions.</value>
        [XmlArrayItem(ElementName = "fileextension")]
        [XmlArray(ElementName = "fileextensions", IsNullable = true, Order = 3)]
        public List<string> FileExtensions { get; set; }

        /// <summary>
        ///     Whether the FileExtensions is specified.
        /// </summary>
        [XmlIgnore]
        public bool FileExtensionsSpecified
        {
            // Both this flag and IsNullable=true are present on the array, so how a null list is
            // written depends on how the XmlSerializer handles them together.
            get { return FileExtensions != null; }
        }

        /// <summary>
        ///     Gets or sets the mime types.
        /// </summary>
        /// <value>The mime types.</value>
        [XmlArrayItem(ElementName = "mimetype")]
        [XmlArray(ElementName = "mimetypes", IsNullable = true, Order = 4)]
        public List<string> MimeTypes { get; set; }

        /// <summary>
        ///     Whether the MimeTypes is specified.
        /// </summary>
        [XmlIgnore]
        public bool MimeTypeSpecified
        {
            // This name does not follow the MimeTypes+Specified pattern that the XmlSerializer
            // looks for, so the serializer does not treat it as the flag for MimeTypes.
            get { return MimeTypes != null; }
        }

        /// <summary>
        ///     Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        [XmlElement("parameters", Order = 5)]
        public string Parameters { get; set; }

        /// <summary>
        ///     Whether the Parameters is specified.
        /// </summary>
        [XmlIgnore]
        public bool ParametersSpecified
        {
            // A null Parameters value leaves out the parameters element.
            get { return Parameters != null; }
        }

        /// <summary>
        /// This is nullable so that "not given" stays distinct from false, and it is written only
        /// when it has a value.
        /// </summary>
        [XmlElement("isdefault", Order = 6)]
        public bool? IsDefault { get; set; }

        /// <summary>
        ///     Whether IsDefault is specified.
        /// </summary>
        [XmlIgnore]
        public bool IsDefaultSpecified
        {
            // A null IsDefault leaves out the isdefault element.
            get { return IsDefault != null; }
        }
    }
}
