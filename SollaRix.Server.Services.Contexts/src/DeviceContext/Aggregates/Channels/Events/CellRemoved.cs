/*
 * Event that identifies a cell only by CellId and DeviceId, without the CellTag that RemoveCell
 * carries.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class CellRemoved : EventBase
    {
        public Guid DeviceId { get; set; }
        public Guid CellId { get; set; }
    }
}
