/*
 * Event that holds the same five board and firmware values that ChangeBoardInfo carries, with
 * settable properties like the other events here.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class BoardInfoChanged : EventBase
    {
        public string BoardVersion { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareDate { get; set; }
        public string BoardId { get;  set; }
        public Guid DeviceId { get; set; }
    }
}
