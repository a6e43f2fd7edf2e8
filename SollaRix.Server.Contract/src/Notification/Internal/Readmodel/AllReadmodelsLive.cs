/*
 * Carries no data; publishing it through MediatR is itself the signal.
 */
using MediatR;

namespace SollaRix.Server.Contract.Notification.Internal.Readmodel;

public class AllReadmodelsLive : INotification
{
}
