/*
 * Carries typed messages over a local named pipe in message mode. Each side XML-serializes the
 * payload object, wraps those bytes in a WireMsg with a message type, and XML-serializes the
 * wrapper again. MessageReceivedEventArgs undoes only the outer layer. PipeClient connects, writes
 * one request and blocks until the whole reply is read. PipeServer waits for a connection, reads
 * chunks asynchronously until a message is complete, checks the caller under impersonation before
 * raising MessageReceived, and opens a fresh pipe instance when the client disconnects. On both
 * sides the default value of the message type marks an error reply.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Telemetry.NamedPipeWrapper
{
    public class MessageReceivedEventArgs<TMessageType> : EventArgs
    {
        private byte[] message;

        /// <summary>
        /// Creates a new message received event
        /// </summary>
        public MessageReceivedEventArgs(byte[] message)
        {
            // A null array raises ArgumentNullException and a zero-length one raises
            // ArgumentException, before any XML parsing is tried.
            if (message == null || message.Length == 0)
            {
                if (message == null)
                {
                    throw new ArgumentNullException("message");
                }
                throw new ArgumentException("Empty byte array.", "message");
            }

            var wireMessage = Deserialize<WireMsg<TMessageType>>(message);
            MessageType = wireMessage.MsgType;
            // Only the outer wrapper is deserialized. The payload stays as raw bytes, so the
            // handler chooses the type it passes to Deserialize, and GetMessage returns these
            // bytes.
            this.message = wireMessage.Payload;
        }

        public static TSource Deserialize<TSource>(byte[] buffer)
        {
            // The reader prohibits DTDs and has no XmlResolver. A document with a DOCTYPE
            // therefore fails with an exception, and no external resource is fetched while
            // parsing.
            using (var stream = new MemoryStream(buffer))
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                var xmlSerializer = new XmlSerializer(typeof(TSource));
                return (TSource)xmlSerializer.Deserialize(reader);
            }
        }

        public byte[] GetMessage()
        {
            return this.message;
        }

        public TMessageType MessageType { get; private set; }
    }

    public class PipeClient<MsgType> : IDisposable where MsgType : struct, IComparable
    {
        private bool disposed;

        private const string LocalComputer = ".";
        private const int BufferSize = 1024;

        public string PipeName { get; private set; }

        private NamedPipeClientStream Pipe { get; set; }

        public PipeClient(string pipeName)
        {
            if (pipeName == null)
            {
                throw new ArgumentNullException("pipeName");
            }
            this.PipeName = pipeName;
        }
        public void Connect(int mills = 5000)
        {
            // The Impersonation level lets the server act under this client's identity, which
            // PipeServer needs when it runs its access check through RunAsClient.
            this.Pipe = new NamedPipeClientStream(LocalComputer, this.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.Impersonation);
            this.Pipe.Connect(mills);
            // Message read mode can only be set once the stream is connected. It lets ReadMessage
            // use IsMessageComplete to find the end of the reply.
            this.Pipe.ReadMode = PipeTransmissionMode.Message;
        }
        /// <summary>
        /// Requires Connect first. The write and the read both block, so each request waits for its
        /// reply before returning.
        /// </summary>
        public WireMsg<MsgType> SendRequest<SType>(MsgType msgType, SType obj)
        {
            byte[] payload = Serialize(obj);
            byte[] message = Serialize(new WireMsg<MsgType>(msgType, payload));
            Pipe.Write(message, 0, message.Length);
            var ret = MessageReceivedEventArgs<MsgType>.Deserialize<WireMsg<MsgType>>(this.ReadMessage());

            // A reply whose type equals default(MsgType), the zero value for an enum, carries an
            // error text serialized as a string. That text is thrown rather than returned, as with
            // the server's "Pipe access denied." reply.
            if (ret.MsgType.CompareTo(default(MsgType)) == 0)
            {
                throw new InvalidOperationException(MessageReceivedEventArgs<MsgType>.Deserialize<string>(ret.Payload));
            }
            return ret;
        }

        private byte[] ReadMessage()
        {
            var ms = new MemoryStream();
            byte[] buffer = new byte[BufferSize];

            // Reads in 1024-byte chunks until the pipe reports the message complete. For example,
            // a 2500-byte reply is read as 1024, 1024 and 452 bytes.
            do
            {
                int bytesRead = Pipe.Read(buffer, 0, buffer.Length);
                ms.Write(buffer, 0, bytesRead);
            }
            while (!Pipe.IsMessageComplete);

            return ms.ToArray();
        }


        /// <summary>
        /// Releases the pipe reader/writer.
        /// </summary>
        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed.
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    Pipe.Dispose();
                }
                this.disposed = true;
            }
        }

        #endregion
        private static byte[] Serialize<SType>(SType obj)
        {
            using (var ms = new MemoryStream())
            {
                var xmlSerializer = new XmlSerializer(typeof(SType));
                xmlSerializer.Serialize(ms, obj);
                return ms.ToArray();
            }
        }
    }

    // ReSharper disable once InconsistentNaming
    public sealed class PipeServer<TMessageType> : IDisposable
    {
        private bool disposed;

        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;
        private String PipeName;
        private PipeDirection PipeDirection;

        public PipeServer(string pipeName, PipeDirection pipeDirection)
        {
            PipeName = pipeName;
            this.PipeDirection = pipeDirection;

            // The stream is created at once, so ServerStream exists before Start is called. The
            // cancellation source backs the parameterless Start and Stop.
            CreateServerStream();
            this.cancellationTokenSource = new CancellationTokenSource();
        }

        private void CreateServerStream()
        {
            // Everyone gets read and write access to data, attributes and extended attributes,
            // plus read access to permissions, but not full control. The account running this
            // process gets full control.
            var ps = new PipeSecurity();

            System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(WellKnownSidType.WorldSid, null);
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadData | PipeAccessRights.WriteData | PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes | PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes | PipeAccessRights.ReadPermissions | PipeAccessRights.Synchronize, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, AccessControlType.Allow));
            // MaxAllowedServerInstances lets several instances share this pipe name. Message mode
            // and the asynchronous option match the client's read mode and the Begin/End calls
            // below.
            this.ServerStream = new NamedPipeServerStream(PipeName, PipeDirection, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Message, PipeOptions.Asynchronous,0,0,ps);
        }
        

        public event EventHandler<MessageReceivedEventArgs<TMessageType>> MessageReceived;

        // ReSharper disable once MemberCanBePrivate.Global
        public NamedPipeServerStream ServerStream { get; private set; }

        public void Start()
        {
            // Stop cancels this token, and the read loop sees it through
            // PipeServerState.ExternalCancellationToken.
            this.Start(this.cancellationTokenSource.Token);
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public void Start(CancellationToken token)
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(typeof(PipeServer<TMessageType>).Name);
            }

            var state = new PipeServerState(this.ServerStream, token);
            // Only sets up the wait, so Start returns at once. ConnectionCallback and then
            // ReadCallback keep the loop going on pool threads.
            this.ServerStream.BeginWaitForConnection(this.ConnectionCallback, state);
        }

        private void ConnectionCallback(IAsyncResult ar)
        {
            var state = (PipeServerState)ar.AsyncState;
            state.PipeServer.EndWaitForConnection(ar);

            // The first read is issued here once a connection is accepted. ReadCallback issues
            // every later read.
            state.PipeServer.BeginRead(state.Buffer, 0, state.Buffer.Length, this.ReadCallback, state);
        }
        public void Stop()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(typeof(PipeServer<TMessageType>).Name);
            }

            this.cancellationTokenSource.Cancel();
        }

        public void Send<TSource>(TMessageType msgType, TSource obj)
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(typeof(PipeServer<TMessageType>).Name);
            }

            var data = Serialize(obj);
            byte[] message = Serialize(new WireMsg<TMessageType>(msgType, data));
            // Writes asynchronously to the current ServerStream, the instance connected to the
            // present client. SendCallback completes the write.
            this.ServerStream.BeginWrite(message, 0, message.Length, this.SendCallback, this.ServerStream);
        }

        private void SendCallback(IAsyncResult iar)
        {
            NamedPipeServerStream pipeServer = (NamedPipeServerStream)iar.AsyncState;
            pipeServer.EndWrite(iar);
        }

        private void ReadCallback(IAsyncResult ar)
        {
            var state = (PipeServerState)ar.AsyncState;
            int numBytes = state.PipeServer.EndRead(ar);

            if (numBytes > 0)
            {
                // Chunks are appended until IsMessageComplete is true. The finished message is
                // then handed on and the list is cleared, so the next message starts empty.
                state.Message.AddRange(state.Buffer.Take(numBytes));
                if (state.PipeServer.IsMessageComplete)
                {
                    this.OnMessageReceived(new MessageReceivedEventArgs<TMessageType>(state.Message.ToArray()));
                    state.Message.Clear();
                }
            }

            if (this.cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Once the token is cancelled, no further read or wait is issued, and the callback
            // chain ends here.
            if (state.ExternalCancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (state.PipeServer.IsConnected)
            {
                state.PipeServer.BeginRead(state.Buffer, 0, state.Buffer.Length, this.ReadCallback, state);
            }
            else
            {
                // When the client has gone, this instance is closed and replaced by a new stream
                // with the same name and security. Both ServerStream and the state point to the
                // new stream, so later sends and reads use the next connection.
                state.PipeServer.Close();

                this.CreateServerStream();
                state.PipeServer = this.ServerStream;

                state.PipeServer.BeginWaitForConnection(this.ConnectionCallback, state);
            }
        }

        private void OnMessageReceived(MessageReceivedEventArgs<TMessageType> e)
        {
            // With no subscriber the message is dropped, with no access check and no reply.
            if (this.MessageReceived != null)
            {
                var info = new ClientInfo();
                // RunAsClient executes Check while impersonating the connected client, so
                // WindowsIdentity.GetCurrent inside Check returns the client's identity, not the
                // server's.
                ServerStream.RunAsClient(info.Check);

                if (info.Allowed)
                {
                    this.MessageReceived(this, e);
                }
                else
                {
                    // A denied caller gets a reply with the default message type, which
                    // PipeClient.SendRequest turns into an InvalidOperationException carrying this
                    // text.
                    Send(default(TMessageType), "Pipe access denied.");
                }
            }
        }

        #region IDisposable

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.cancellationTokenSource.Dispose();
                this.ServerStream.Dispose();

                this.disposed = true;
            }
        }

        #endregion

        private static byte[] Serialize<SType>(SType obj)
        {
            using (var ms = new MemoryStream())
            {
                var xmlSerializer = new XmlSerializer(typeof(SType));
                xmlSerializer.Serialize(ms, obj);
                return ms.ToArray();
            }
        }
    }

    public class ClientInfo
    {
        /// <summary>
        /// Check sets this field under impersonation, and OnMessageReceived reads it afterwards. It
        /// stays false unless Check sets it.
        /// </summary>
        public bool Allowed;
        // This is the routine the client code uses and runs under impersonation
        public void Check()
        {
            var acl = new ACLChecker();
            Allowed = acl.AllowAccess(WindowsIdentity.GetCurrent());
        }
    }
}
