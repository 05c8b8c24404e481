namespace Private.XML_Protocols.xmlclient.transactions
{
    /// <summary>
    /// The cloud service authorization settings, registered in the container under a fixed name by
    /// the startup module.
    /// </summary>
    public interface ICloudServiceSettingsProvider
    {
    }
}
