using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    /// <summary>
    /// Defines a tile style.
    /// </summary>
    public class TileStyle
    {
        /// <summary>
        /// Gets the tile id.
        /// </summary>
        public string TileId { get; private set; }
        /// <summary>
        /// Gets the tile image source.
        /// </summary>
        public string ImageSource { get; private set; }

        /// <summary>
        /// Defines the list of tile styles.
        /// </summary>
        static TileStyle()
        {
            TileStyles = new List<TileStyle>();
        }

        /// <summary>
        /// Gets the tile styles.
        /// </summary>
        public static List<TileStyle> TileStyles { get; private set; }

        /// <summary>
        /// A null or empty dictionary keeps the current list. Otherwise the list is replaced in
        /// dictionary order, and index 0 becomes the default used by ForTileId.
        /// </summary>
        public static void SetTileStyle(Dictionary<string, string> tiles)
        {
            if (tiles == null || tiles.Count == 0)
            {
                return;
            }

            TileStyles.Clear();

            foreach (var tile in tiles)
            {
                TileStyles.Add(new TileStyle
                {
                    TileId = tile.Key,
                    ImageSource = tile.Value
                });
            }
        }

        /// <summary>
        /// To retrieve the tilestyle for a specific tile id.
        /// </summary>
        /// <param name="tileId">Takes in tileId as the input.</param>
        /// <returns>The tilestyle for the specific tile id.</returns>
        public static TileStyle ForTileId(string tileId)
        {
            // Both fallbacks read TileStyles[0], which throws if no styles were ever loaded.
            if (string.IsNullOrEmpty(tileId))
            {
                return TileStyles[0];
            }

            var tileStyle = TileStyles.FirstOrDefault(p => p.TileId.Equals(tileId, System.StringComparison.InvariantCultureIgnoreCase));
            return tileStyle ?? TileStyles[0];
        }

        #region Related to object comparison

        protected bool Equals(TileStyle other)
        {
            return string.Equals(TileId, other.TileId) && string.Equals(ImageSource, other.ImageSource);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            if (obj.GetType() != GetType()) { return false; }
            return Equals((TileStyle)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((TileId != null ? TileId.GetHashCode() : 0) * 397) ^ (ImageSource != null ? ImageSource.GetHashCode() : 0);
            }
        }

        #endregion

        public override string ToString()
        {
            return ImageSource;
        }
    }
}
