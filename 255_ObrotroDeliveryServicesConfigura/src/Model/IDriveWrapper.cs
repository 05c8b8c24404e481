namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    /// <summary>
    /// A mounted drive: its root and the item at a path under it.
    /// </summary>
    public interface IDriveWrapper
    {
        string Root { get; }

        IItemWrapper GetObject(string path);
    }
}
