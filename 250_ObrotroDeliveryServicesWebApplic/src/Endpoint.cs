/*
 * Holds one endpoint's id, absolute URL and capabilities, and turns them into a PSObject with note
 * properties for pipeline output.
 */
using System.Collections.Generic;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.WebApplication.Installer
{
    public class Endpoint
    {
        public string Id { get; set; }
        public string AbsoluteUrl { get; set; }
        public List<string> Capabilities { get; set; }

        public PSObject ToPSObject()
        {
            var psObject = new PSObject();
            psObject.Properties.Add(new PSNoteProperty("Id", Id));
            // The absolute URL is exposed under the property name "Url", not AbsoluteUrl.
            psObject.Properties.Add(new PSNoteProperty("Url", AbsoluteUrl));
            psObject.Properties.Add(new PSNoteProperty("Capabilities", Capabilities));
            return psObject;
        }
    }
}
