/*
 * Error reason strings; each constant's value is spelled exactly like its own name.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract
{
    public class ErrorReasons
    {
        public const string ResourceNotFound = "ResourceNotFound";
        public const string ResourceDisabled = "ResourceDisabled";
        public const string UnsupportedOperation = "UnsupportedOperation";
    }
}
