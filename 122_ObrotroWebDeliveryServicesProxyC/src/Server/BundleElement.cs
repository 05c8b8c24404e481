/*
 * Holds one featured app group (id, title, description, tile id, content type and contents) as
 * config attributes and converts it to and from the FeaturedAppGroup model. Set derives the Id
 * from the title and hands the contents to BundleContentsCollections.Set. Get rebuilds the model
 * and parses the stored content-type string back into FeaturedAppContentType.
 */
using System;
using System.Configuration;
using System.Text;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.CoreUtilities;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class BundleElement : ConfigurationElement, IConfigManagement
    {
        private const string TitleAttribute = "title";
        private const string IdAttribute = "Id";
        private const string DescriptionAttribute = "description";
        private const string TileIdAttribute = "tileId";
        private const string ContentTypeAttribute = "contentType";
        private const string ContentsElement = "contents";

        /// <summary>
        /// These are lowercase spellings, while a value written by Set carries the enum member's
        /// own casing, for example Keyword rather than keyword.
        /// </summary>
        public const string ContentTypeKeyword = "keyword";
        public const string ContentTypeCategory = "category";
        public const string ContentTypeAppName = "appname";

        [ConfigurationProperty(IdAttribute, IsRequired = true, IsKey = true)]
        public string Id
        {
            get { return (string)this[IdAttribute]; }
            set { this[IdAttribute] = value; }
        }

        [ConfigurationProperty(TitleAttribute, IsRequired = true, IsKey = false)]
        public string Title
        {
            get { return (string)this[TitleAttribute]; }
            set { this[TitleAttribute] = value; }
        }

        [ConfigurationProperty(DescriptionAttribute, IsRequired = true, IsKey = false)]
        public string Description
        {
            get { return (string)this[DescriptionAttribute]; }
            set { this[DescriptionAttribute] = value; }
        }

        [ConfigurationProperty(TileIdAttribute, IsRequired = true, IsKey = false)]
        public string TileId
        {
            get { return (string)this[TileIdAttribute]; }
            set { this[TileIdAttribute] = value; }
        }

        [ConfigurationProperty(ContentTypeAttribute, IsRequired = true, IsKey = false)]
        public string ContentType
        {
            get { return (string)this[ContentTypeAttribute]; }
            set { this[ContentTypeAttribute] = value; }
        }

        [ConfigurationProperty(ContentsElement, IsRequired = true, IsKey = false)]
        public BundleContentsCollections Contents
        {
            get { return (BundleContentsCollections)this[ContentsElement]; }
            set { this[ContentsElement] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var bundle = configurationObject as FeaturedAppGroup;
            if (bundle == null)
            {
                throw new System.NullReferenceException("FeaturedAppGroup");
            }
            //Generate a Hash of the title instead of storing title for id
            Id = GetEncodedId(bundle.Title);
            Title = bundle.Title;
            Description = bundle.Description;
            TileId = bundle.TileId;
            // ContentType is stored as the enum member name; for example,
            // FeaturedAppContentType.Keyword becomes "Keyword".
            ContentType = bundle.ContentType.ToString();
            // Contents is a required child element, so the existing collection is refilled in
            // place rather than replaced.
            Contents.Set(bundle.Contents);
        }

        public IConfigObject Get()
        {
            // ContentType is parsed with Category passed as the default value, and Contents comes
            // back through Contents.Get, cast to FeaturedAppGroupContent.
            var featuredAppGroupConfigurationObject = new FeaturedAppGroup(Title)
            {
                TileId = TileId,
                Description = Description,
                ContentType = EnumParser<FeaturedAppContentType>.Parse(ContentType, FeaturedAppContentType.Category),
                Contents = Contents.Get() as FeaturedAppGroupContent
            };
            return featuredAppGroupConfigurationObject;
        }

        /// <summary>
        /// Lowercases the title, hashes its UTF-8 bytes, Base64-encodes the hash and then replaces
        /// each "/" with "#". As a result, "Office" and "office" give the same Id, and the Id
        /// contains no slash. A null title throws at ToLower.
        /// </summary>
        private static string GetEncodedId(string id)
        {
            var hash = Hash.GetHashBytes(Encoding.UTF8.GetBytes(id.ToLower()));
            var encodedId = Convert.ToBase64String(hash);
            return encodedId.Replace("/", "#");
            }
    }
}
