/*
 * Plain record of one web receiver instance read from framework.xml, with ToString formatting its
 * id and folder for logs.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks.WebReceiverCustomFiles
{
    public class WebReceiverInstance
    {
        public string DeployFolder { get; set; }
        public string Id { get; set; }

        public override string ToString()
        {
            return string.Format("ID:'{0}' DeployFolder:'{1}'", Id, DeployFolder);
        }
    }
}
