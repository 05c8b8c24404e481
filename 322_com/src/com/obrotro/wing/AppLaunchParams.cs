using com.obrotro.wing.types;

namespace com.obrotro.wing
{
    /// <summary>
    /// The parameters of a resource launch that the launch behaviours read, starting with the client type launched.
    /// </summary>
    public class AppLaunchParams
    {
        public AppLaunchParams(ClientType launchClientType)
        {
            LaunchClientType = launchClientType;
        }

        public ClientType LaunchClientType { get; private set; }
    }
}
