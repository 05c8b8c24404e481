/*
 * Holds the file names of the client configuration XML and its DTD.
 */
namespace com.obrotro.wi.config
{
    public static class ConfigurationProviderConst
    {
        public static readonly string PNA_CLIENT_CONFIG = "config.xml";
        public static readonly string PNA_CLIENT_DTD = "PNAgent.dtd";
    }
}
