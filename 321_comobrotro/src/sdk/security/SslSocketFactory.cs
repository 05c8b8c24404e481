/*
 * Builds the socket stacks used to reach a server: a plain WingSocket, a TLS layer over it, and
 * optionally a SOCKS5 tunnel opened inside that TLS session to a final host behind a relay. The
 * SOCKS5 layer negotiates in its constructor, so the multiplexed methods return sockets already
 * tunnelled to the final host.
 */
using System;
using com.obrotro.sdk.security.exceptions;
using com.obrotro.sdk.security.socks;
using com.obrotro.sdk.security.ssl;
using Utilities;

namespace com.obrotro.sdk.security
{
    public static class SslSocketFactory
    {
        public static void destroySocket(WingSocket socket)
        {
            socket.Close();
        }

        public static Utilities.WingSocket createSocket(string host, int port, int connectTimeout)
        {
            return new WingSocket(host, port, connectTimeout);
        }

        public static SslSocket createSslSocket(String host, int port, ConnectionModel model, int connectTimeout)
        {
            if (host == null || model == null) throw new ArgumentException();

            // This overwrites the common name in the caller's model with host, so the same model
            // object stays changed for later users; the overload that takes a WingSocket leaves
            // the name untouched.
            model.setCommonName(host);
            return createSslSocket(createSocket(host, port, connectTimeout), model);
        }

        public static IWingSocket createMultiplexedSslSocket(string relayHost, int relayPort, String finalHost, int finalPort, ConnectionModel model, int connectTimeout)
        {
            // The common name becomes relayHost because TLS ends at the relay; finalHost is only
            // sent inside the SOCKS5 connect request.
            return createSocks5Socket(createSslSocket(relayHost, relayPort, model, connectTimeout), finalHost, finalPort);
        }

        public static Socks5Socket createSocks5Socket(IWingSocket proxy, String finalHost, int finalPort)
        {
            return new Socks5Socket(proxy, finalHost, finalPort);
        }

        public static SslSocket createSslSocket(WingSocket server, ConnectionModel model)
        {
            if (server == null || model == null) throw new ArgumentException();
            return new SslSocket(server, model);
        }

        public static IWingSocket createMultiplexedSslSocket(WingSocket relay, String finalHost, int finalPort, ConnectionModel model)
        {
            return createSocks5Socket(createSslSocket(relay, model), finalHost, finalPort);
        }
    }
}
