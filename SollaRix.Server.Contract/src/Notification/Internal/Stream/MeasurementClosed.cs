/*
 * MediatR notification that hands a MeasurementFooter to every registered handler.
 */
using SollaRix.Server.Contract.Infrastructure.Streams;
using MediatR;

namespace SollaRix.Server.Contract.Notification.Internal.Stream;

public class MeasurementClosed : INotification
{
    public MeasurementFooter Footer { get; set; } = null!;
}
