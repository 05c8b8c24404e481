/*
 * Declares two settable on/off flags: favorites and desktop auto-launch.
 */
namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    public interface IPreferences
    {
        bool FavoritesEnabled { get; set; }
        bool AutoLaunchDesktopEnabled { get; set; }
    }
}
