/*
 * Exposes a single asynchronous entry point through which each device event is passed in,
 * returning a ValueTask.
 */
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using SollaRix.Server.PatTester.Controller;
using SollaRix.Server.PatTester.Controller.RenneTra;
using SollaRix.Server.PatTester.Statistics;

namespace SollaRix.Server.PatTester;

public interface IChangeControllerChannels
{
    ValueTask HandleAsync(IDeviceEvent message);
}
