// Stand-in for the composite framework's event base class (no registry serves it): the common
// base of the events that an event aggregator hands out.
namespace Microsoft.Practices.Composite.Events
{
    public abstract class EventBase
    {
    }
}
