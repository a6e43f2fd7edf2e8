/*
 * Groups the experiment, channel, test cell, script and temperature controller references for one
 * script run into an immutable record.
 */
using SollaRix.Server.Domain.Measurements.Models;

namespace SollaRix.Server.Domain.Measurements.Executables;

public record ExecutableScript(
    ScriptExecutionExperimentReference Experiment,
    ScriptExecutionChannelReference Channel,
    ExecutableScriptTestCell TestCell,
    ScriptExecutionScript Script,
    ScriptExecutionTemperatureControllerReference TemperatureController);
