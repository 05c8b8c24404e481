/*
 * Plain record of one protocol transition service instance read from framework.xml; ToString
 * formats it for log lines.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks.WebReceiverCustomFiles
{
    public class ProtocolTransitionServiceInstance
    {
        public string DeployFolder { get; set; }
        public string ConfigLocation { get; set; }
        public string Id { get; set; }

        public override string ToString()
        {
            return string.Format("ID:'{0}' DeployFolder:'{1}' ConfigurationFile:'{2}'", Id, DeployFolder, ConfigLocation);
        }
    }
}
