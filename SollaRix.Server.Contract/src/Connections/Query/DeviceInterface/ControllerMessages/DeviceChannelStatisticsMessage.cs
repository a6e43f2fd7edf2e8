/*
 * Data-only records for controller events: a device's channel list, per-channel statistics built
 * from measurement and byte-count sub-records, and a detection event describing one connection.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages
{
	public record class ChannelInfoMessage : DeviceEventBase
	{
		public IList<ConnectionStatus> Channels { get; set; }

		public ChannelInfoMessage()
		{
			// Starts with an empty list so a new message can be appended to without a null check.
			// Record equality compares this list by reference, not by its items.
			Channels = new List<ConnectionStatus>();
		}
	}

	public record class ChannelStatisticsMessage : DeviceChannelEventBase
	{
		/// <summary>
		/// Unlike the init-only members below, this id can still be set after construction.
		/// </summary>
		public Guid ConnectionId { get; set; }
		
		public MultimeterMessage Multimeter { get; init; }
		
		public SendReceivedTransferredMessage SendReceivedTransferred { get; init; }

		public Guid MessageId { get; init; }
	}
	
	public record class SendReceivedTransferredMessage
	{
 		public int BytesSend { get; set; }
 		
 		public int BytesReceived { get; set; }
	}
	
	public record class MultimeterMessage
	{
 		public decimal V12 { get; init; }
 		
 		public decimal V1R { get; init; }
 		
 		public decimal V2R { get; init; }
 		
 		public decimal I12 { get; init; }
 		
 		public decimal I1R { get; init; }
 		
 		public decimal I2R { get; init; }
	}
	
	
	
	public record ConnectionDetectedMessage : DeviceEventBase
	{
		public Guid ConnectionId { get; set; }
		
		public string Name { get; set; }
		
		public string SerialNumber { get; set; }
		
		public string ChannelType { get; set; }
		
		public string State { get; set; }
		
		public string TesterTyp { get; set; }
		
		public string Path { get; set; }
		
		public int ChannelNumber { get; set; }
	}
}
