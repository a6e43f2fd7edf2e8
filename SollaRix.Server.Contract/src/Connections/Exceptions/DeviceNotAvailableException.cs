/*
 * Exception for an unavailable device that also keeps the status Uri given at construction.
 */
using System;

namespace SollaRix.Server.Contract.Connections.Exceptions
{
    public class DeviceNotAvailableException : Exception
    {
        public DeviceNotAvailableException(string message, Uri statusUri) : base(message) => StatusUri = statusUri;

        public Uri StatusUri { get; }
    }
}
