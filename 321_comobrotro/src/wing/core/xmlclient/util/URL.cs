using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// A type safe URL class. 
    ///
    /// It guarantees that the transport, host, and path are valid URLS,
    /// and always gets the complete URL broken into the transport, host, 
    /// port and path.
    /// </summary>
    public class URL
    {
        private static readonly string TRANSPORT_HOST_SEPARATOR = @"://";

        private string _path;

        private void ParseURL(string urlToParse)
        {
            string url = urlToParse;

            // separate the transport and host/port/path
            int separatorPos = url.IndexOf(TRANSPORT_HOST_SEPARATOR);
            if (separatorPos <= 0)
                throw new MalformedURLException(url);
            Transport = url.Substring(0, separatorPos);
            url = url.Substring(separatorPos + TRANSPORT_HOST_SEPARATOR.Length);

            // separate the path from the host/port
            Path = "";
            int pathPos = url.IndexOf("/");
            if (pathPos != -1)
            {
                Path = url.Substring(pathPos);
                url = url.Substring(0, pathPos);
            }

            // separate the port from the host
            int portPos = url.IndexOf(":");
            if (portPos != -1)
            { 
                Port = ParsePort(url.Substring(portPos + 1), urlToParse);
                url = url.Substring(0, portPos);
            }

            //what's left should be the hostname
            Host = url;
        }

        private static int ParsePort(string portString, string url)
        {
            ushort result;
            bool parseSucceeded = ushort.TryParse(portString, out result);

            if (!parseSucceeded)
            {
                WingTraceHelper.NetworkTracer.WriteError("URL: invalid port value={0}", portString);
                throw new MalformedURLException(url);
            }

            return result;
        }

        /// <summary>
        /// Construct a URL from a URL string.
        ///
        /// If the URL string is incorrectly formatted then a MalformedURLException exception
        /// will be thrown.
        /// </summary>
        /// <param name="url"> URL as a string</param>
        public URL(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new MalformedURLException(url);
            }
            ParseURL(url);
            // in case of parse failure
            try
            {
                checkAttributes();
            }
            catch (MalformedURLException e)
            {
                WingTraceHelper.NetworkTracer.WriteError("URL: exception={0}", e);
                throw new MalformedURLException(url);
            }
        }

        /// <summary>
        /// Construct a URL from all the parts.
        /// </summary>
        /// <param name="transport">the transport</param>
        /// <param name="host">the host name</param>
        public URL(string transport, string host) : this(transport, host, 0, "") { }

        /// <summary>
        /// Construct a URL from parts.
        /// </summary>
        /// <param name="transport">the transport</param>
        /// <param name="host">the host name</param>
        /// <param name="path">the path</param>
        public URL(string transport, string host, string path) : this(transport, host, 0, path) { }

        /// <summary>
        /// Construct a URL from all the parts.
        /// </summary>
        /// <param name="transport">the transport</param>
        /// <param name="host">the host name</param>
        /// <param name="port">the port</param>
        public URL(string transport, string host, int port) : this(transport, host, port, "") { }

        /// <summary>
        /// Construct a URL from all the parts.
        /// </summary>
        /// <param name="transport">the transport</param>
        /// <param name="host">the host name</param>
        /// <param name="port">the port</param>
        /// <param name="path">the path</param>
        public URL(string transport, string host, int port, string path)
        {
            Transport = transport;
            Host = host;
            Port = port;
            Path = path;
            checkAttributes();
        }

        private void checkAttributes()
        {
            if (Port < 0)
                throw new MalformedURLException("invalid port: " + Port);

            if (Transport == null)
                throw new MalformedURLException("bad protocol");

            if (!(com.obrotro.wing.util.Strings.EqualsIgnoreCase(Transport, "HTTP")
                   || com.obrotro.wing.util.Strings.EqualsIgnoreCase(Transport, "HTTPS")
                   || com.obrotro.wing.util.Strings.EqualsIgnoreCase(Transport, "SSL")))
                throw new MalformedURLException("bad protocol");

            if (Port == 0)
            {
                if (com.obrotro.wing.util.Strings.EqualsIgnoreCase(Transport, "HTTP"))
                {
                    Port = 80;
                }
                else
                {
                    Port = 443;
                }
            }
            
            if (string.IsNullOrEmpty(Host) || (Host.IndexOf("/")!= -1) || (Host.IndexOf(":") != -1))
                throw new MalformedURLException("bad host");


            if (Path.StartsWith("/"))
                Path = (Path.Length > 1 ? Path.Substring(1) : "");
        }

        /// <summary>
        /// String representation of URL
        /// </summary>
        /// <returns>URL as a string</returns>
        public override string ToString()
        {
            return Transport + TRANSPORT_HOST_SEPARATOR + Host + ":" + Port + "/"
                    + Path;
        }

        /// <summary>
        /// Get the transport protocol   
        /// </summary>
        public string Transport { get; private set; }

        /// <summary>
        /// Get the host name
        /// </summary>
        public string Host
        {
            get; private set;
        }

        /// <summary>
        /// Get the port number
        /// </summary>
        public int Port
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the request path
        /// </summary>
        public string Path
        {
            get { return _path ?? ""; }
            private set { _path = value; }
        }
    }
}
