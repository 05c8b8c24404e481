using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions
{
    // The web deployment steps' exceptions, written from how the steps throw them: an empty
    // constructor with the site, virtual path or pool set as properties.

    [Serializable]
    public class WebSiteNotFoundException : Exception
    {
        public long SiteId { get; set; }

        public WebSiteNotFoundException() {}

        public WebSiteNotFoundException(string message) : base(message) {}

        protected WebSiteNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    [Serializable]
    public class WebApplicationNotFoundException : Exception
    {
        public long SiteId { get; set; }

        public string VirtualPath { get; set; }

        public WebApplicationNotFoundException() {}

        public WebApplicationNotFoundException(string message) : base(message) {}

        protected WebApplicationNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    [Serializable]
    public class WebApplicationAlreadyExists : Exception
    {
        public long SiteId { get; set; }

        public string VirtualPath { get; set; }

        public WebApplicationAlreadyExists() {}

        protected WebApplicationAlreadyExists(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    [Serializable]
    public class AppPoolAlreadyExistsException : Exception
    {
        public string AppPoolName { get; set; }

        public AppPoolAlreadyExistsException() {}

        protected AppPoolAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    [Serializable]
    public class InvalidAuthFlagsException : Exception
    {
        public long AuthFlags { get; private set; }

        public InvalidAuthFlagsException(long authFlags) : base(string.Format("Invalid authflags representation: {0}", authFlags))
        {
            AuthFlags = authFlags;
        }

        protected InvalidAuthFlagsException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    /// <summary>
    /// A virtual path that is not well formed (see IsWellFormedVirtualPath), thrown with the parameter's name.
    /// </summary>
    [Serializable]
    public class MalformedVirtualPathException : ArgumentException
    {
        public MalformedVirtualPathException(string paramName) : base("The virtual path is not well formed.", paramName) {}

        protected MalformedVirtualPathException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    [Serializable]
    public class AspNetNotAvailableException : Exception
    {
        public AspNetNotAvailableException() {}

        protected AspNetNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}
