using System.Net.Sockets;
using System.IO;

namespace Utilities
{

	/**
  * <code>IWingSocket</code> is the abstract interface used to provide socket info,
  * which includes host/port info, socket connection timeout, etc.
  * Classes that implement this interface should override and provide
  * implementations of all of these methods.
  */
	public interface IWingSocket {
		string Host {
			get;
		}
		int Port {
			get;
		}
		Stream Stream {
			get;
		}

		/// <summary>
		/// Read and write timeout on the open socket.
		/// </summary>
		int SoTimeout { get; set;
		}

		int SocketConnectionTimeout {
			get;
		}
		/// <summary>
		/// Null leaves the platform's linger behaviour as it is.
		/// </summary>
		int? SoLinger { get; set;
		}
		bool TcpNoDelay { get; set; }


		Socket UnderlyingNetSocket {
			get;
		}

		void Close();
	}
}
