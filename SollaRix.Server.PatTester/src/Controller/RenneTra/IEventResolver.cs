/*
 * Maps an event name to a .NET type with the try pattern: the bool result says whether resolution
 * succeeded and resolvedType can be used.
 */
using System.Reflection.Metadata.Ecma335;
using System.Collections.Concurrent;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using SollaRix.Server.Contract.Notification.SignalR.Device;

namespace SollaRix.Server.PatTester.Controller.RenneTra;

public interface IEventResolver
{
    bool TryGetEventType(string name, out Type resolvedType);
}
