using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.Exceptions
{
    /// <summary>
    /// Exception to be thrown when a database already exists.  This is used by <see cref="DatabaseAdmin"/>.
    /// </summary>
    public class DatabaseAlreadyExistsException : Exception
    {
        /// <summary>
        /// The name is kept in Exception.Data under this key, not in a field.
        /// </summary>
        private const string DatabaseKey = "Database";

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAlreadyExistsException"/> class with the specified innerException.
        /// </summary>
        /// <param name="innerException"><see cref="Exception"/> that caused this exception.</param>
        public DatabaseAlreadyExistsException(Exception innerException)
            : base(string.Empty, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseAlreadyExistsException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected DatabaseAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAlreadyExistsException"/> class.
        /// </summary>
        public DatabaseAlreadyExistsException()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAlreadyExistsException"/> class with the specified error message.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        public DatabaseAlreadyExistsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAlreadyExistsException"/> class with the specified error message and innerException.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        /// <param name="innerException"><see cref="Exception"/> that caused this <see cref="DatabaseAlreadyExistsException"/> to be thrown.</param>
        public DatabaseAlreadyExistsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Gets or sets the name of the database.
        /// </summary>
        public string Database
        {
            get
            {
                // Returns null when no name has been set.
                return this.Data[DatabaseKey] as string;
            }

            set
            {
                this.Data[DatabaseKey] = value;
            }
        }
    }

    /// <summary>
    /// Exception used by the DatabaseAdmin to indicate that a connection to database failed.
    /// </summary>
    /// <remarks>
    /// This is mainly used to handle possible firewall blocking.
    /// </remarks>
    public class FailedToConnectException : Exception
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="FailedToConnectException"/> class.
        /// </summary>
        public FailedToConnectException()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FailedToConnectException"/> class with the specified error message.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        public FailedToConnectException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FailedToConnectException"/> class with the specified innerException.
        /// </summary>
        /// <param name="innerException"><see cref="Exception"/> that caused this exception.</param>
        public FailedToConnectException(Exception innerException)
            : base(string.Empty, innerException)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FailedToConnectException"/> class with the specified error message and innerException.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        /// <param name="innerException"><see cref="Exception"/> that caused this exception.</param>
        public FailedToConnectException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FailedToConnectException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FailedToConnectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Exception used by the DatabaseAdmin to indicate that killing database connections failed.
    /// </summary>
    public class FailedToKillDatabaseConnectionsException : Exception
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="FailedToKillDatabaseConnectionsException"/> class.
        /// </summary>
        public FailedToKillDatabaseConnectionsException()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FailedToKillDatabaseConnectionsException"/> class with the specified error message.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        public FailedToKillDatabaseConnectionsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FailedToKillDatabaseConnectionsException"/> class with the specified innerException.
        /// </summary>
        /// <param name="innerException"><see cref="Exception"/> that caused this exception.</param>
        public FailedToKillDatabaseConnectionsException(Exception innerException)
            : base(string.Empty, innerException)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="FailedToKillDatabaseConnectionsException"/> class with the specified error message and innerException.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        /// <param name="innerException"><see cref="Exception"/> that caused this exception.</param>
        public FailedToKillDatabaseConnectionsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FailedToKillDatabaseConnectionsException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FailedToKillDatabaseConnectionsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Generic exception class.
    /// </summary>
    public class DatabaseAdminException : Exception
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAdminException"/> class with the specified error message.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        public DatabaseAdminException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAdminException"/> class with the specified error message and innerException.
        /// </summary>
        /// <param name="message">A <see cref="string"/> that describes the error.</param>
        /// <param name="innerException"><see cref="Exception"/> that caused this exception.</param>
        public DatabaseAdminException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAdminException"/> class with the specified innerException.
        /// </summary>
        /// <param name="innerException"><see cref="Exception"/> that caused this exception.</param>
        public DatabaseAdminException(Exception innerException)
            : base(string.Empty, innerException)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAdminException"/> class.
        /// </summary>
        public DatabaseAdminException()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DatabaseAdminException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected DatabaseAdminException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
