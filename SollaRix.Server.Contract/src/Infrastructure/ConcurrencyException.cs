/*
 * An Exception subclass that adds no state of its own; each constructor passes its message, inner
 * exception or serialization data unchanged to the base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace SollaRix.Server.Contract.Infrastructure
{
    public class ConcurrencyException : Exception
    {
        public ConcurrencyException()
        {
        }

        public ConcurrencyException(string message) : base(message)
        {
        }

        public ConcurrencyException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ConcurrencyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
