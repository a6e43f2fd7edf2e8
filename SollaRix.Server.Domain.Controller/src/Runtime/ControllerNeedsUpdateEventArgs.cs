/*
 * Event data reporting that a controller needs an update, carrying its current and target version
 * strings and marked as a connection event through IConnectionEvents.
 */
using SollaRix.Server.Domain.Controller.Contract;
using SollaRix.Server.Domain.Controller.AdditionalControllerEvents;

namespace SollaRix.Server.Domain.Controller.Runtime;

public class ControllerNeedsUpdateEventArgs : IConnectionEvents
{
    public ControllerNeedsUpdateEventArgs(string currentVersion, string targetVersion)
    {
        CurrentVersion = currentVersion;
        TargetVersion = targetVersion;
    }

    public string CurrentVersion { get; }
    public string TargetVersion { get; }
}
