/*
 * Gives a step an electrode connection state machine, an initial ElectrodeState and recorded state
 * pairs. The three per-electrode setters and Reset each return a bool outcome. Logging is passed
 * in rather than owned by the step.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

public interface IComposerStepWithElectrodes : IComposerStep
{
    IStateMachineElectrodeConnection Connection { get; set; }
    ElectrodeState InitState { get; set; }

    /// <summary>
    /// The pairs are held in a list, not a dictionary, so repeated entries are kept.
    /// </summary>
    IList<KeyValuePair<ElectrodeState, ElectrodeState>> HistoryStates { get; set; }

    bool SetElectrode1To(ElectrodeModeEnum electrodeMode);
    bool SetElectrode2To(ElectrodeModeEnum electrodeMode);
    bool SetElectrodeRTo(ElectrodeModeEnum electrodeMode);

    bool Reset(ILogger logger);
    void SetLoggerForStateMachine(ILogger logger);
}
