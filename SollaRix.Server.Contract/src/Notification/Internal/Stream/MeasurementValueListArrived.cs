/*
 * MediatR notification that hands one MeasurementValueList to handlers; ValueList stays null
 * unless assigned.
 */
using SollaRix.Server.Contract.Infrastructure.Streams;
using MediatR;

namespace SollaRix.Server.Contract.Notification.Internal.Stream;

public class MeasurementValueListArrived : INotification
{
    public MeasurementValueList ValueList { get; set; } = null!;
}
