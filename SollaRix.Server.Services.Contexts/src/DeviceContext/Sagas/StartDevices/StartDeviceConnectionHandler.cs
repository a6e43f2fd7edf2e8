/*
 * Reacts to controller reset messages by pushing the stored device name back to the controller.
 * Only resets reported on the MainBoard channel count. The device is looked up in the StartDevice
 * read model by ResponseId, and the rename goes out only over a connection that exists and is not
 * Disconnected. Every path returns DispatchResult.Default.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.StartDevices
{
	public class StartDeviceConnectionHandler : IHandleDeviceEvent
	{
		private readonly IReadModelReader<StartDevice> _reader;
		private readonly IControllerCollection _controllerCollection;

		public StartDeviceConnectionHandler(IReadModelReader<StartDevice> reader, IControllerCollection controllerCollection)
		{
			_reader = reader;
			_controllerCollection = controllerCollection;
		}

		public IEnumerable<Type> Types => new List<Type>() { typeof(HeaderPayloadMessage<ResettedPayload>) };

		public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
		{
			// The cast assumes the event is a HeaderPayloadMessage<ResettedPayload>, the only type
			// listed in Types; resets from other channel types are ignored.
			if (((HeaderPayloadMessage<ResettedPayload>)@event).ChannelType != Contract.Connections.ChannelType.MainBoard)
			{
				return DispatchResult.Default;
			}

			// SingleOrDefault gives null for an unknown device but throws if two entries share the
			// id.
			var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

			if(device == null)
			{
				return DispatchResult.Default;
			}

			var connection = _controllerCollection.GetConnection(@event.DeviceId);
			if (connection != null && connection.State.ConnectionState != ControllerConnectionState.Disconnected)
			{
				await connection.ChangeControllerNameAsync(device.DeviceName).ConfigureAwait(false);
			}

			return DispatchResult.Default;
		}
	}
}
