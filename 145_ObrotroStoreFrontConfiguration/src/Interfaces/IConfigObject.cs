namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Marks an object that holds configuration settings read from or written to a configuration section
    /// </summary>
    public interface IConfigObject
    {
    }
}
