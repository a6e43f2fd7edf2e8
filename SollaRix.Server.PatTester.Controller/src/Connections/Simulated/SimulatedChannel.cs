/*
 * Holds one simulated channel's current ChannelDto and, once a script is started, the Lua
 * simulator and runner that execute it. Upstream events from the simulator go through
 * OnUpstreamEvent, which the owning connection supplies.
 */
using SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;
using NorraVio.Device.Messages.Controllers;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester.Controller.Connections.Simulated;

public class SimulatedChannel
{
    private ScriptWorkConfiguration _work = null!;
    public LuaFirmwareSimulator Simulator { get; set; } = null!;
    public LuaFirmwareScriptRunner? ScriptRunner { get; private set; } = null!;
    public required Action<IDto> OnUpstreamEvent { get; init; }
    public required LuaSimulatorSharedScheduler Scheduler { get; init; }
    public required ILogger Logger { get; init; }

    public required ChannelDto Channel { get; set; }

    /// <summary>
    /// Each call builds a new simulator and runner and replaces the previous references. The runner
    /// must come from the simulator created just above, and Start is called only after ScriptRunner
    /// is assigned.
    /// </summary>
    public void StartScript(StartScriptCommand startScriptCommand)
    {
        this.Simulator = new LuaFirmwareSimulator() {Logger = this.Logger, OnUpstreamEvent = this.OnUpstreamEvent};
        this._work = startScriptCommand.Configuration;
        this.ScriptRunner = this.Simulator.CreateRunner(this.Scheduler, startScriptCommand.Configuration);
        this.ScriptRunner.Start();
    }
}
