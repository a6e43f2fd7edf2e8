/*
 * A paged query for a device's log lines, narrowed by a set of severities, an optional source
 * (null when unset) and a text filter.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Logging;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceLogExecutions
{
    public class GetFilteredDeviceLogQuery : PagedQueryRequestBase
    {
        public Guid DeviceId { get; set; }
        public LogSeverity[] Severity { get; set; }
        public LogSource? Source { get; set; }
        public string Filter { get; set; }
    }
}
