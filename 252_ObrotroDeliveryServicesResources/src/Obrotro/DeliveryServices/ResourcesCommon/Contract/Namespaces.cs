/*
 * XML namespace URIs for session parameters, session state, session results, the data store,
 * launch data, resources and machine power-off. The first five are const and so are compiled into
 * callers; Resource and MachinePowerOff are static readonly fields read at run time.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract
{
    public static class Namespaces
    {
        public const string SessionParameters = "http://obrotro.example/delivery-services/1-0/sessionparams";
        public const string SessionState = "http://obrotro.example/delivery-services/1-0/sessionstate";
        public const string SessionResult = "http://obrotro.example/delivery-services/1-0/sessionresult";
        public const string DataStore = "http://obrotro.example/delivery-services/1-0/datastore";
        public const string LaunchData = "http://obrotro.example/delivery-services/1-0/launchdata";
        public static readonly string Resource = "http://obrotro.example/delivery-services/2-0/resources";
        public static readonly string MachinePowerOff = "http://obrotro.example/delivery-services/1-0/machinepoweroff";
    }
}
