/*
 * Holds the per-connection state that PipeServer passes as AsyncState through its connection and
 * read callbacks: the 1024-byte read buffer, the bytes gathered so far for the current message,
 * the token that ends the loop, and the stream in use. WireMsg is the envelope that both pipe ends
 * serialize.
 */
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;

namespace Telemetry.NamedPipeWrapper
{
    internal class PipeServerState
    {
        // ReSharper disable once InconsistentNaming
        private const int BufferSize = 1024;

        public PipeServerState(NamedPipeServerStream pipeServer, CancellationToken token)
            : this(pipeServer, new byte[BufferSize], token)
        {
        }

        public PipeServerState(NamedPipeServerStream pipeServer, byte[] buffer, CancellationToken token)
        {
            this.PipeServer = pipeServer;
            this.Buffer = buffer;

            this.ExternalCancellationToken = token;

            this.Message = new List<byte>();
        }

        public byte[] Buffer { get; private set; }

        /// <summary>
        /// Settable because ReadCallback swaps in a new server stream after a client disconnects.
        /// </summary>
        public NamedPipeServerStream PipeServer { get; set; }

        // ReSharper disable once MemberCanBePrivate.Global
        public CancellationToken ExternalCancellationToken { get; private set; }

        public List<byte> Message { get; private set; }
    }

    // ReSharper disable once InconsistentNaming
    [System.Serializable]
    public class WireMsg<TMessage>
    {
        public TMessage MsgType { get; set; }
        public byte[] Payload { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, together with the public
        /// setters, to rebuild a WireMsg.
        /// </summary>
        public WireMsg() { }

        public WireMsg(TMessage msgType, byte[] payload)
        {
            this.MsgType = msgType;
            this.Payload = payload;
        }
    }
}
