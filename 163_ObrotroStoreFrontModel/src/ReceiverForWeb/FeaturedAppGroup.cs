/*
 * A titled group of featured apps holding a description, tile id, content type and a list of
 * content strings. The group and its content list can each be copied, and a copied group gets its
 * own content list.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class FeaturedAppGroup : IConfigObject
    {
        /// <summary>
        /// Only the constructor and code inside this class can set the title.
        /// </summary>
        public string Title { get; private set; }
        public string Description { get; set; }
        public string TileId { get; set; }
        public FeaturedAppContentType ContentType { get; set; }
        public FeaturedAppGroupContent Contents { get; set; }

        public FeaturedAppGroup(string title)
        {
            // Contents starts empty rather than null, which Clone needs when it calls
            // Contents.Clone.
            Contents = new FeaturedAppGroupContent();
            Title = title;
        }

        public FeaturedAppGroup Clone()
        {
            var clone = new FeaturedAppGroup(Title)
            {
                Title = Title,
                Description = this.Description,
                TileId = this.TileId,
                ContentType = this.ContentType,
                Contents = this.Contents.Clone()
            };
            return clone;
        }
    }

    public class FeaturedAppGroupContent : Collection<string>, IConfigObject
    {
        /// <summary>
        /// Copies the strings into a new collection, so adding to or removing from the copy leaves
        /// the original unchanged.
        /// </summary>
        public FeaturedAppGroupContent Clone()
        {
            var clone = new FeaturedAppGroupContent();
            clone.AddRange(Items);
            return clone;
        }
    }
}
