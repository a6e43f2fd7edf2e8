/*
 * Defines an exception for a wrong Debian archive, adding nothing to the base class.
 */
using System;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate.Exceptions
{
    public class WrongDebianArchiveException : Exception
    {
        public WrongDebianArchiveException(string message) : base(message)
        {
        }

        /// <summary>
        /// Wraps a lower-level failure so its details remain in InnerException.
        /// </summary>
        public WrongDebianArchiveException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
