/*
 * Mirrors cell changes on channel aggregates onto live controller connections. The constructor
 * registers the saga with a position repository and a catch-up subscription over ChannelAggregate
 * events. It then routes cell insertion, cell removal and tag changes to three handlers. Each
 * handler finds the connection by the event's DeviceId and forwards the change keyed by the
 * event's AggregateId. Devices with no connection are skipped.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using Microsoft.Extensions.Logging;
using MediatR;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.SyncChannelToConnection
{
	public class SyncChannelToConnectionSaga : SagaBase
	{
		private readonly IControllerCollection _controllerCollection;

		public SyncChannelToConnectionSaga(IAggregatePositionRepository<SyncChannelToConnectionSaga> position, IControllerCollection controllerCollection,
			ICatchupSubscriptionHandler subscription, ILogger<SyncChannelToConnectionSaga> logger, IMediator mediator, SagaSettings settings)
			: base(subscription, logger, mediator, settings)
		{
			_controllerCollection = controllerCollection;

			base.Register<SyncChannelToConnectionSaga>(position,
				new ProjectionSettings(new List<System.Type>() { typeof(ChannelAggregate) }, typeof(SyncChannelToConnectionSaga)));

			subscription.RegisterEventHandler<CellInfoChanged>(HandleAsync);
			subscription.RegisterEventHandler<CellInserted>(HandleAsync);
			subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
		}

		private Task HandleAsync(CellInserted @event)
		{
			var connection = _controllerCollection.GetConnection(@event.DeviceId);
			if (connection == null)
			{
				// not all devices need to run together with this service
				return Task.CompletedTask;
			}

			// The connection's task is returned unawaited, so a failure reaches whatever awaits
			// this handler's task.
			return connection.InsertCellAsync(@event.AggregateId);
		}

		private Task HandleAsync(CellRemoved @event)
		{
			var connection = _controllerCollection.GetConnection(@event.DeviceId);
			if (connection == null)
			{
				// not all devices need to run together with this service
				return Task.CompletedTask;
			}

			return connection.RemoveCellAsync(@event.AggregateId);
		}

		private Task HandleAsync(CellInfoChanged @event)
		{
			var connection = _controllerCollection.GetConnection(@event.DeviceId);
			if (connection == null)
			{
				// not all devices need to run together with this service
				return Task.CompletedTask;
			}

			// The tag is sent as the event carries it, with no comparison against the connection's
			// current value.
			return connection.ChangeCellTagAsync(@event.AggregateId, @event.CellTag);
		}
	}
}
