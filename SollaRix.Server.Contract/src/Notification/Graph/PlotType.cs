/*
 * How a series is drawn. Auto is 0, so it is the default.
 */
namespace SollaRix.Server.Contract.Notification.Graph;

public enum PlotType
{
   Auto,
   Line,
   Point,
   PointAndLine
}
