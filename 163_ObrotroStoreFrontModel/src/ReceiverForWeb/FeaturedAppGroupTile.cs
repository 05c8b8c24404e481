/*
 * Pairs a tile identifier with a background image string. Both are set by the constructor, stay
 * writable afterwards, and are never checked for null or empty values.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class FeaturedAppGroupTile
    {
        public string TileId
        {
            get;
            set;
        }

        public string BackgroundImage
        {
            get;
            set;
        }

        public FeaturedAppGroupTile(string tileId, string backgroundImage)
        {
            this.TileId = tileId;
            this.BackgroundImage = backgroundImage;
        }
    }
}
