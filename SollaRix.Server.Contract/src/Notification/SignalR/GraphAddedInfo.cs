/*
 * Carries a graph's name, its list position, its layout settings and whether its settings open
 * when added.
 */
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Contract.Notification.SignalR;

public class GraphAddedInfo
{
    public string GraphName { get; set; }
    public int PositionInList { get; set; }
    public GraphLayoutSettings LayoutSettings { get; set; }
    public bool CanOpenSettingsWhenAdded { get; set; }
}
