/*
 * Pairs a channel id with the id of its device.
 */
using System;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.StartDevices
{
	public class StartDeviceChannel
	{
		public Guid DeviceId { get; set; }
		public Guid ChannelId { get; set; }
	}
}
