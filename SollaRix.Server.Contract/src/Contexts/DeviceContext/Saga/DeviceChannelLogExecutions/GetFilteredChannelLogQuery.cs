/*
 * A paged query for a channel's log lines within one device. It is narrowed by a set of
 * severities, an optional source (null when none is chosen) and a text filter.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Logging;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceChannelLogExecutions
{
    public class GetFilteredChannelLogQuery : PagedQueryRequestBase
    {
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public LogSeverity[] Severity { get; set; }
        public LogSource? Source { get; set; }
        public string Filter { get; set; }
    }
}
