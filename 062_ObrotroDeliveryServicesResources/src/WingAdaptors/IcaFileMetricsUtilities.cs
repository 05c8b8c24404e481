/*
 * Copies the metrics held by an EuemMetrics into the application section of an ICA file, one entry
 * per metric named by its key, and traces each entry. Duration metrics are written as whole
 * milliseconds and value metrics as their raw long. Both are formatted with the invariant culture,
 * so the file text does not depend on the server's locale.
 */
using System;
using System.Globalization;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.wing;
using com.obrotro.wing.util;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class IcaFileMetricsUtilities
    {
        public static void ApplyMetrics(ICAFile icaFile, EuemMetrics metricsHolder)
        {
            if (icaFile == null)
            {
                throw new ArgumentNullException("icaFile");
            }
            if (metricsHolder == null)
            {
                throw new ArgumentNullException("metricsHolder");
            }

            foreach (var kvp in metricsHolder.GetDurationMetrics())
            {
                string name = kvp.Key;
                // The cast truncates fractional milliseconds toward zero; for example, a duration
                // of 1.9 ms is written as 1.
                long value = (long)kvp.Value.TotalMilliseconds;

                Tracer.WriteInformation("Metric '{0}' duration {1} ms", name, value);
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, name, value.ToString(CultureInfo.InvariantCulture));
            }

            foreach (var kvp in metricsHolder.GetValueMetrics())
            {
                string name = kvp.Key;
                long value = kvp.Value;

                Tracer.WriteInformation("Metric '{0}' timestamp {1}", name, value);
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, name, value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static readonly Tracer Tracer = Obrotro.DeliveryServices.WING.Adaptors.TraceHelper.Tracer;
    }
}
