using System;
using System.Diagnostics;

namespace Shared
{
    /// <summary>
    /// Defines methods that needed by an IDisposable
    /// </summary>
    public sealed class StopwatchDecorator : IDisposable
    {
        /// <summary>
        /// Timing starts at construction, so the first GetMark measures from creation.
        /// </summary>
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private TimeSpan lastMark = TimeSpan.Zero;

        public void Restart()
        {
            _stopwatch.Restart();
            // Resetting the mark keeps the next GetMark from going negative after a restart.
            lastMark = TimeSpan.Zero;
        }

        /// <summary>
        /// Measures the time elapsed since last call
        /// </summary>
        public TimeSpan GetMark()
        {
            // Each call returns the time since the previous call, or since construction or
            // Restart, and moves the mark forward.
            var et = _stopwatch.Elapsed - lastMark;
            lastMark = _stopwatch.Elapsed;
            return et;
        }

        /// <summary>
        /// Returns the total time elapsed
        /// </summary>
        public TimeSpan Elapsed() => _stopwatch.Elapsed;

        /// <summary>
        /// Returns the total time elapsed (in milliseconds)
        /// </summary>
        public long ElapsedMilliseconds() => _stopwatch.ElapsedMilliseconds;

        /// <summary>
        /// Stops the stopwatch
        /// </summary>
        public void Dispose()
        {
            // Dispose only stops the clock. Elapsed and GetMark stay readable afterwards and
            // report frozen values.
            _stopwatch.Stop();
        }
    }
}
