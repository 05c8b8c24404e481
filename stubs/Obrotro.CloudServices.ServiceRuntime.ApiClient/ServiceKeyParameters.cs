// Stand-in for the service key parameters of Obrotro.CloudServices.ServiceRuntime.ApiClient (not in
// the repository).
namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    /// <summary>
    /// A value that may be unset.
    /// </summary>
    public struct Optional<T>
    {
        private readonly T value;

        public Optional(T value)
        {
            this.value = value;
            HasValue = true;
        }

        public bool HasValue { get; }

        public T Value
        {
            get { return value; }
        }

        public T GetValueOrDefault(T defaultValue)
        {
            return HasValue ? value : defaultValue;
        }

        public static implicit operator Optional<T>(T value)
        {
            return new Optional<T>(value);
        }
    }

    /// <summary>
    /// Identifies a calling service and the key it signs its requests with.
    /// </summary>
    public class ServiceKeyParameters
    {
        public Optional<string> ServiceName { get; set; }

        public Optional<string> InstanceId { get; set; }

        public Optional<string> SigningKey { get; set; }
    }
}
