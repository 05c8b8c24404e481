namespace com.obrotro.wing.core.xmlclient.socketpool
{
  /// <summary>
  /// Socket pooling configuration. Socket pooling will be used for socket pooling implementations created by <see cref="SocketFactory"/>.
  /// </summary>
  public class SocketIoConfig
  {
    /// <summary>
    /// Constructs an SocketIoConfig
    /// </summary>
    /// <param name="socketPooling">Whether to use socket pooling.</param>
    /// <param name="numberOfPooledSockets">The minimum sockets to keep in each pool.</param>
    /// <param name="socketTimeoutMillis">The timeout for socket read operations, in milliseconds.</param>
    /// <param name="socketConnectTimeoutMillis">The timeout for establishing a connection, in milliseconds.</param>
    public SocketIoConfig(bool socketPooling, int numberOfPooledSockets, int socketTimeoutMillis, int socketConnectTimeoutMillis)
    {
      // Values are stored as given; no range checks are applied to counts or timeouts.
      this.SocketPoolingInUse = socketPooling;
      this.NumberOfPooledSockets = numberOfPooledSockets;
      // SocketFactory applies this value as SoTimeout to every socket it hands out.
      this.SocketTimeoutMillis = socketTimeoutMillis;
      this.SocketConnectTimeoutMillis = socketConnectTimeoutMillis;
    }
    /// <summary>
    /// Whether to use socket pooling.
    /// </summary>
    public bool SocketPoolingInUse { get; private set; }
    /// <summary>
    /// The minimum sockets to keep in each pool.
    /// </summary>
    public int NumberOfPooledSockets { get; private set; }

    /// <summary>
    /// The timeout for socket read operations, in milliseconds.
    /// </summary>
    public int SocketTimeoutMillis { get; private set; }
    /// <summary>
    /// The timeout for establishing a connection, in milliseconds.
    /// </summary>
    public int SocketConnectTimeoutMillis { get; private set; }
  }
}
