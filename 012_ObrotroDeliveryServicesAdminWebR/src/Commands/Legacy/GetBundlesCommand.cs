/*
 * Reads Get-DSBundles for one site. The first result's Bundles member is taken as an object array,
 * and each PSObject in it is mapped to an AppGroup by ExtractAppGroupInfo. The groups are then
 * appended to AppGroupsInfo.AppGroups. Elements that are not PSObjects are dropped by OfType, so
 * they never reach the mapper.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Linq;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetBundlesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetBundlesCommand(IISSiteDetails iisSiteDetails)
        {
            // Created here so AppGroupsInfo is available even when SetResult returns early without
            // adding anything.
            AppGroupsInfo = new AppGroupsInfo();

            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Get-DSBundles"; }
        }

        public AppGroupsInfo AppGroupsInfo { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            // The as-cast gives null when the value is null or is not an object[], and the method
            // then returns with no groups added.
            var bundleCollection = results[0].GetMemberValue("Bundles") as object[];
            if(bundleCollection == null)
            {
                return;
            }

            // Select is lazy, so ExtractAppGroupInfo runs for each bundle only as the foreach
            // below reaches it.
            var appGroups = bundleCollection.OfType<PSObject>().Select(ExtractAppGroupInfo);
            foreach (var appGroup in appGroups)
            {
                this.AppGroupsInfo.AppGroups.Add(appGroup);
            }
        }

        private AppGroup ExtractAppGroupInfo(PSObject appGroupInfo)
        {
            // The four descriptive fields are copied as strings; Contents is filled separately
            // below.
            var group = new AppGroup
                {
                    Title = appGroupInfo.GetStringValue("Title"),
                    Description = appGroupInfo.GetStringValue("Description"),
                    TileId = appGroupInfo.GetStringValue("TileId"),
                    ContentType = appGroupInfo.GetStringValue("ContentType")
                };

            var psContents = appGroupInfo.GetValues<object>("Contents");

            // Entries that are not strings become null after the as-cast and are filtered out,
            // along with empty strings. For example, contents ["a", "", 5] yield just "a".
            foreach (var contentStr in psContents.Select(content => content as string).Where(contentStr => !string.IsNullOrEmpty(contentStr)))
            {
                group.Contents.Add(contentStr);
            }

            return group;
        }
    }
}
