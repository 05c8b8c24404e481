/*
 * Fetches Get-DSBundleTiles for one site. From each returned tile it builds a map entry from
 * TileId to BackgroundImage, exposed read-only by reference through Tiles.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetBundleTilesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Keyed by tile id, with the background image as the value. The readonly field keeps the
        /// same dictionary instance for the object's lifetime.
        /// </summary>
        private readonly Dictionary<string, string> tiles; 

        public GetBundleTilesCommand(IISSiteDetails iisSiteDetails)
        {
            this.tiles = new Dictionary<string, string>();

            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Get-DSBundleTiles"; }
        }

        public Dictionary<string, string> Tiles
        {
            get { return this.tiles; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            foreach (var tile in results)
            {
                var tileId = tile.GetStringValue("TileId");
                var backgroundImage = tile.GetStringValue("BackgroundImage");

                // Tiles missing either field, or with an empty one, are skipped. For example, a
                // tile with an id but no background image never enters the map.
                if (!string.IsNullOrEmpty(tileId) && !string.IsNullOrEmpty(backgroundImage))
                {
                    // Dictionary.Add throws ArgumentException on a repeated key. Two results with
                    // the same TileId therefore stop processing at the second one.
                    this.tiles.Add(tileId, backgroundImage);
                }
            }
        }
    }
}
