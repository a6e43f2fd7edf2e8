/*
 * Driver-side sync records: one carries a device's list of SyncChannel entries, the other its
 * ControllerType.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;

namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages
{
	public record SyncChannelList : DeviceEventBase
	{		
		public IList<SyncChannel> Channels { get; set; }
	}
	
	public record SyncDevice : DeviceEventBase
	{
		public ControllerType Type { get; set; }
	}
}
