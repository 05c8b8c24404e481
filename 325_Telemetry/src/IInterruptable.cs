/*
 * Single-method contract for objects whose work can be interrupted.
 */
namespace Telemetry
{
    public interface IInterruptable
    {
        void Interrupt();
    }
}
