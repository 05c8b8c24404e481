/*
 * Roaming-settings config object whose Clone returns the same interface type.
 */
namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    public interface IRoamingSettingsObject : IConfigObject
    {
        IRoamingSettingsObject Clone();
    }
}
