using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;

namespace SollaRix.Server.Contract.Extensions
{
    /// <summary>
    ///     These are helper methods for the domain events, mapping events to commands.
    ///     Reminder, a domain event can have only one command handler, therefore there is no selectmany
    /// </summary>
    public static class CommandExtensions
    {
        /// <summary>
        /// Carries the event's correlation id into the new command and records the caller's type
        /// name as the source.
        /// </summary>
        public static T ToCommand<T>(this ICommunicationObject @event, object source) where T : ICommand, new()
        {
            // Read model builders get no SourceId; every other source gets the event's aggregate
            // id as text.
            if (source is ReadModelBuilderBase)
            {
                return new T
                {
                    CorrelationId = @event.CorrelationId,
                    SourceType = source.GetType().Name,
                    //SourceId doesn't make sense.
                };
            }
            return new T
            {
                CorrelationId = @event.CorrelationId,
                SourceType = source.GetType().Name,
                SourceId = @event.AggregateId.ToString()
            };
        }

        /// <summary>
        /// Starts a new correlation because no event precedes this command.
        /// </summary>
        public static T ToNewCommand<T>(this object source) where T : ICommand, new()
        {
            return new T
            {
                CorrelationId = Guid.NewGuid(),
                SourceType = source.GetType().Name
            };
        }
    }

    public static class DeviceEventExtensions
    {
        /// <summary>
        /// Device events give no SourceId; only the correlation id and handler type name are
        /// copied.
        /// </summary>
        public static T ToCommand<T>(this IDeviceEvent @event, IHandleDeviceEvent handler) where T : ICommand, new()
        {
            return new T
            {
                CorrelationId = @event.CorrelationId,
                SourceType = handler.GetType().Name
            };
        }
    }
}
