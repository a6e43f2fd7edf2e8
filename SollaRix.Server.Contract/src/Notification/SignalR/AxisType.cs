/*
 * NoType is -1, so the default value 0 is XAxis, not NoType.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public enum AxisType
{
   NoType = -1,
   XAxis = 0,
   YAxis = 1
}
