using System;
using System.Globalization;
using System.Diagnostics;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Detects slow UI response using a scope based timer. Set up a timer using a using block
    /// to detect slow UI initialization. The using block can be nested.
    /// </summary>
    public sealed class UIResponseTimer : IDisposable
    {
        private readonly Stopwatch _timer;
        private readonly long _maxDelay;
        private readonly string _uiName;

        /// <summary>
        /// In milliseconds.
        /// </summary>
        private const long MaxUiDelay = 500;

        /// <summary>Initializes a new instance of the UIResponseTimer class.</summary>
        /// <param name="uiName">The name of the Control being tracked.</param>
        public UIResponseTimer(string uiName)
            : this(MaxUiDelay, uiName)
        {
        }

        /// <summary>Initializes a new instance of the UIResponseTimer class.</summary>
        /// <param name="maxDelay">The maximum allowable delay in milliseconds.</param>
        /// <param name="uiName">The name of the Control being tracked.</param>
        public UIResponseTimer(long maxDelay, string uiName)
        {
            _timer = new Stopwatch();
            // Timing starts at construction, so it covers the whole using block up to Dispose.
            _timer.Start();
            _maxDelay = maxDelay;
            _uiName = uiName;
        }

        /// <summary>
        /// Stops the timer and builds a message if the elapsed time exceeds the maximum allowable delay.
        /// </summary>
        public void Dispose()
        {
            _timer.Stop();
            long elapsed = _timer.ElapsedMilliseconds;
            // The test is strict, so with the default 500 ms an operation taking exactly 500 ms
            // does not count as slow.
            if (elapsed > _maxDelay)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "UI Operation '{0}' took took longer than {1}ms ({2}ms)", _uiName, _maxDelay, elapsed);
                Debug.WriteLine(message);
            }
        }
    }
}
