/*
 * Log records for the device interface: one tied to a channel, one to the whole device. Each
 * carries message text and a LogSeverity and differs only in its base record.
 */
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages;
using SollaRix.Server.Contract.Logging;

namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.DeviceChannelLogMessage;

public record ChannelLogMessage : DeviceChannelEventBase
{		
	public string Message { get; set; }
	
	public LogSeverity Severity { get; set; }		
}

public record DeviceLogMessage : DeviceEventBase
{		
	public string Message { get; set; }
	
	public LogSeverity Severity { get; set; }		
}
