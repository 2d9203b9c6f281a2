/*
 * A single static stopwatch: Start replaces and starts it, Stop pauses it, and ShowTime reports
 * elapsed seconds, so overlapping timings share it.
 */
using System;
using System.Diagnostics;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public class JtTime
    {
        private static Stopwatch sw = new Stopwatch();

        public static void Start()
        {
            sw = new Stopwatch();
            sw.Start();
        }

        public static void Stop()
        {
            sw.Stop();
        }

        public static double ShowTime()
        {
            TimeSpan elapsed = sw.Elapsed;
            return elapsed.TotalMilliseconds / 1000;
        }
    }
}
