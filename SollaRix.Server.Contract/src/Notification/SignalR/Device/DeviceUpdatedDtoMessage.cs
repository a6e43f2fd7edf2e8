using System;

namespace SollaRix.Server.Contract.Notification.SignalR.Device
{
    /// <summary>
    /// Tells the web clients that the update of a controller finished, and whether it succeeded.
    /// </summary>
    public record DeviceUpdatedDtoMessage : IConcurrentSignalRMessage
    {
        public Guid ResponseId { get; init; }

        public Int64 VersionNumber { get; init; }

        public Guid DeviceId { get; init; }

        public Boolean Successful { get; init; }
    }
}
