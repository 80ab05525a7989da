namespace Lormevex.Core
{
    using System;
    using System.Data.Common;

    /// <summary>
    /// Represents a database operation error.
    /// </summary>
    [Serializable]
    public class DbOperationException : DbException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbOperationException"/> class.
        /// </summary>
        public DbOperationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbOperationException"/> class with the specified error message.
        /// </summary>
        /// <param name="message">The error message.</param>
        public DbOperationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbOperationException"/> class with the specified error message and inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The inner exception.</param>
        public DbOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbOperationException"/> with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected DbOperationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
