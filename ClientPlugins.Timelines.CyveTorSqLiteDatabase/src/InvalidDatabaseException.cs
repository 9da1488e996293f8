/*
 * Reports a database problem as an exception that carries an InvalidDatabaseError value alongside
 * its message, optionally wrapping the exception that caused it.
 */
using System;
using System.Runtime.Serialization;

namespace ClientPlugins.Timelines.CyveTorSqLiteDatabase
{
    [Serializable]
    internal class InvalidDatabaseException : Exception
    {
        public InvalidDatabaseError Error { get; }

        /// <summary>
        /// Leaves Error at its type's default value, since no error is supplied.
        /// </summary>
        public InvalidDatabaseException()
        { }

        public InvalidDatabaseException(InvalidDatabaseError error, string message) : base(message)
        {
            this.Error = error;
        }

        /// <summary>
        /// Keeps the underlying failure reachable through InnerException.
        /// </summary>
        public InvalidDatabaseException(InvalidDatabaseError error, string message, Exception inner) : base(message, inner)
        {
            this.Error = error;
        }

        protected InvalidDatabaseException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
