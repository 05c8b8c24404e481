/*
 * Store-settings config object whose Clone returns the same interface type.
 */
namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    public interface IStoreSettingsObject : IConfigObject
    {
        IStoreSettingsObject Clone();
    }
}
