namespace Obrotro.Web.PerformanceCounters
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    /// <summary>
    /// This counter provides information about the number of times a Get Ica File request was received per period.
    /// </summary>
    public class LaunchIcaPerformanceCounter : AveragingRateTotalCounter
    {
        /// <summary>
        /// All five counters pass the same category string. It must stay identical in each, or the
        /// counters end up in separate categories.
        /// </summary>
        public LaunchIcaPerformanceCounter() : base("Obrotro Receiver for Web", "Get Ica file")
        {
        }
        
        /// <summary>
        /// Static methods cannot be overridden, so "new" only hides the inherited one. A call made
        /// through the base type still runs the base version, so callers must name this class.
        /// </summary>
        public static new CounterCreationData[] CreateCounterCreationData()
        {
            // This forwards the inherited ThisCounterName to the base overload that takes a name.
            return CreateCounterCreationData(ThisCounterName);
        }
    }

    /// <summary>
    /// This counter provides information about the number of times a Get Launch Status request was received per period.
    /// </summary>
    public class LaunchStatusPerformanceCounter : AveragingRateTotalCounter
    {
        public LaunchStatusPerformanceCounter() : base("Obrotro Receiver for Web", "Get launch status")
        {
        }
        
        public static new CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(ThisCounterName);
        }
    }

    /// <summary>
    /// This counter provides information about the number of times a Get Icon request was received per period.
    /// </summary>
    public class IconPerformanceCounter : AveragingRateTotalCounter
    {
        /// <summary>
        /// Copy the category string exactly when adding a counter here.
        /// </summary>
        public IconPerformanceCounter() : base("Obrotro Receiver for Web", "Get icon")
        {
        }

        public static new CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(ThisCounterName);
        }
    }
    
    /// <summary>
    /// This counter provides information about the number of times a list resource call was received per period.
    /// </summary>
    public class ListResourcesPerformanceCounter : AveragingRateTotalCounter
    {
        public ListResourcesPerformanceCounter() : base("Obrotro Receiver for Web", "List resources")
        {
        }
        
        public static new CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(ThisCounterName);
        }
    }
    
    /// <summary>
    /// This counter provides information about the number of times a Login attempt is made per period.
    /// </summary>
    public class LoginAttemptPerformanceCounter : AveragingRateTotalCounter
    {
        public LoginAttemptPerformanceCounter() : base("Obrotro Receiver for Web", "Login attempts")
        {
        }
        
        public static new CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(ThisCounterName);
        }
    }
}
