/*
 * Defines an exception for a wrong upgrade file; like the Debian archive exception, it adds no
 * state of its own.
 */
using System;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate.Exceptions
{
    public class WrongUpgradeFileException : Exception
    {
        public WrongUpgradeFileException(string message) : base(message)
        {
        }

        public WrongUpgradeFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
