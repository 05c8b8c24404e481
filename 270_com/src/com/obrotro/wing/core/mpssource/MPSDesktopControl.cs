using System.Threading.Tasks;
using com.obrotro.wing.core;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    ///     Interface to be implemented by sources for desktop/server control.
    /// </summary>
    ///
    public interface MPSDesktopControl : Behavior
    {
        /// <summary>
        ///     Power off the backing machine.  If the backing machine is a virtual machine, this action may be ignored.
        /// </summary>
        ///
        /// <param name="env"> The Context representing the calling context. </param>
        void powerOff(Context env);

        /// <summary>
        ///     Power off the backing machine asynchronously.  If the backing machine is a virtual machine, this action may be ignored.
        /// </summary>
        ///
        /// <param name="env"> The Context representing the calling context. </param>
        ///
        /// <returns> a Task to wait for the power-off request to complete </returns> 
        Task powerOffAsync(Context env);

        /// <summary>
        ///     Moves the resource to the assigned state.
        /// </summary>
        ///
        /// <param name="env"> The Context representing the calling context. </param>
        ///
        /// <returns> The host name of the assigned backing machine </returns>
        string assign(Context env);
    }
}
