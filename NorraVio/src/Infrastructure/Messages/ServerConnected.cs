/*
 * Pipeline message for a server connection. As a record, two instances with the same EventId,
 * Created, connection id and ServerUri compare equal.
 */
using NorraVio.Infrastructure.Pipeline;
using System;

namespace NorraVio.Infrastructure.Messages
{
    public sealed record ServerConnected : IPipelineMessage
    {
        public Guid EventId { get; set; }
        public DateTimeOffset Created { get; set; }
        public Guid UniqueServerConnectionId { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string ServerUri { get; set; } = string.Empty;
    }
}
