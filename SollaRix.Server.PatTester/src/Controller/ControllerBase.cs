using SollaRix.Server.PatTester.Controller.RenneTra;

namespace SollaRix.Server.PatTester.Controller;

/// <summary>
/// Base of the controllers whose device data arrives over RenneTra streams; the connection is
/// null until the controller has started streaming.
/// </summary>
public abstract class ControllerBase
{
    public IRenneTraConnection? RenneTraConnection { get; protected set; }
}
