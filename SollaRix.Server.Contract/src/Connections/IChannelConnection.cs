/*
 * Read-only view of one channel on a device: its ids, connection and USB state, offered
 * capabilities, firmware update operation, progress and retry count, and initialisation and sync
 * flags. The interface only exposes state and has no members that change it.
 */
using System;
using System.Collections.Generic;

using SollaRix.Server.Contract.Connections.Query.DeviceInterface;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.Capabilities;

namespace SollaRix.Server.Contract.Connections
{
    public interface IChannelConnection
    {
        Guid DeviceId { get; }
        Guid ChannelId { get; }
        bool IsConnected { get; }
        UsbConnectionState State { get; }
        IReadOnlyCollection<ICapability> Capabilities { get; }
        bool UpdateRunning { get; }
        UpdateOperationType FirmwareUpdateOperation { get; }
        double FirmwareUpdatePercentageDone { get; }
        int FirmwareUpdateRetry { get; }
        bool InitialisationComplete { get; }
        bool IsSyncedWithAggregate { get; }
        ChannelType ChannelType { get; }        
    }
}
