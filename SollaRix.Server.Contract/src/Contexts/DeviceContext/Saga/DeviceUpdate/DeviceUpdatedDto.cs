/*
 * Reports whether an update of the identified device succeeded. Successful stays false unless it
 * is set after construction.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using MediatR;
using Newtonsoft.Json;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.DeviceUpdate
{
    public class DeviceUpdatedDto : ResponseBase
    {
        public DeviceUpdatedDto(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {
        }

        public Guid DeviceId { get; set; }
        public bool Successful { get; set; }
    }
}
