/*
 * A query asking whether a given root password is valid for one device, tied to an init-only
 * correlation id.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using MediatR;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceUpdate
{
    public class PasswordValidQuery : IQuery
    {
        public Guid DeviceId { get; set; }
        public string RootPassword { get; set; }
        public Guid CorrelationId { get; init; }
    }
}
