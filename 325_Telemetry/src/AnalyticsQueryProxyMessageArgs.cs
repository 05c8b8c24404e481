/*
 * Payload types for the collect exchange with the analytics query proxy: the request carries the
 * data point to query and the response carries its result as a string. The parameterless
 * constructors and settable properties let the message deserializer rebuild them.
 */
namespace Telemetry
{
    public class AnalyticsCollectRequest
    {
        private string dataPoint;
        public AnalyticsCollectRequest()
        {
        }

        public AnalyticsCollectRequest(string dataPoint)
        {
            this.dataPoint = dataPoint;
        }

        public string DataPoint
        {
            get { return dataPoint; }
            set { dataPoint = value; }
        }
    }

    public class AnalyticsCollectResponse
    {
        private string dataPointResult;
        public AnalyticsCollectResponse()
        {
        }

        public AnalyticsCollectResponse(string dataPointResult)
        {
            this.dataPointResult = dataPointResult;
        }

        public string DataPointResult
        {
            get { return dataPointResult; }
            set { dataPointResult = value; }
        }
    }

}
