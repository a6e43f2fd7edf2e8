/*
 * Scheduler type that adds no behavior of its own and only passes its typed logger to the
 * BasicScheduler constructor.
 */
using SollaRix.Server.Utils.Server.Actors.Scheduling;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester.Controller.Connections;

public class ControllerScriptDataStreamScheduler : BasicScheduler {
	public ControllerScriptDataStreamScheduler(ILogger<ControllerScriptDataStreamScheduler> logger) : base(logger) { }
}
