/*
 * Creates LuaFirmwareScriptRunner instances under a lock and turns any construction failure into a
 * LuaSimulationScriptError carrying the message, the parsed line number and a five-line excerpt of
 * the script. The inner lock re-enters the monitor already held.
 */
global using System.Globalization;
using System.Runtime.CompilerServices;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.Extensions.Logging;
using NLua;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public class LuaFirmwareSimulator
{
    private readonly object _luaLock = new();
    public required Action<IDto> OnUpstreamEvent { get; init; }
    public required ILogger Logger { get; init; }

    public LuaFirmwareScriptRunner CreateRunner(
            BasicSharedScheduler scheduler,
            ScriptWorkConfiguration configuration)
    {
        lock (_luaLock)
        {
            try
            {
                lock (_luaLock)
                {
                    return new LuaFirmwareScriptRunner(Logger, scheduler, configuration, OnUpstreamEvent);
                }
            }
            catch (Exception e)
            {
                throw GetLuaError(e, configuration.Script);
            }
        }
    }

    private LuaSimulationScriptError GetLuaError(Exception e, string luaScript)
    {
        // Takes the digits in the first ":digits:" of the message, so "[string \"chunk\"]:12:
        // unexpected symbol" gives 12; with no match, -1 is the fallback.
        var lineNumber = e.Message.FindWithRegEx(".*?:(\\d+):", 1).ToIntWithDefault(-1);
        var codeBlock = luaScript
                .Split('\n')
                .Skip(Math.Max(lineNumber - 3, 0))
                .Take(5)
                .JoinBy("\n");

        return new LuaSimulationScriptError(lineNumber, e.Message, codeBlock);
    }
}
