/*
 * Tracks the modes of electrodes 1, 2 and R, an acceptable transition value for each electrode, a
 * script connection type and a completion flag. Each SetElectrodeXTo returns a bool outcome, and
 * logging is supplied through SetLogger.
 */
using Appccelerate.StateMachine.Persistence;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;

public interface IStateMachineElectrodeConnection
{
    ElectrodeModeEnum AcceptableTransitionsElectrode1 { get; }
    ElectrodeModeEnum AcceptableTransitionsElectrode2 { get; }
    ElectrodeModeEnum AcceptableTransitionsElectrodeR { get; }
    ElectrodeModeEnum Electrode1 { get; set; }
    ElectrodeModeEnum Electrode2 { get; set; }
    ElectrodeModeEnum ElectrodeR { get; set; }
    string ScriptConnectionType { get; }
    bool IsComplete { get; set; }

    bool SetElectrode1To(ElectrodeModeEnum electrodeMode);
    bool SetElectrode2To(ElectrodeModeEnum electrodeMode);
    bool SetElectrodeRTo(ElectrodeModeEnum electrodeMode);

    /// <summary>
    /// Persistence goes through Appccelerate's saver and loader, which must be typed to
    /// ElectrodeState and ElectrodeTransition.
    /// </summary>
    void SaveState(IAsyncStateMachineSaver<ElectrodeState, ElectrodeTransition> saver);
    void LoadState(IAsyncStateMachineLoader<ElectrodeState, ElectrodeTransition> loader);
    void SetLogger(ILogger logger);
}
