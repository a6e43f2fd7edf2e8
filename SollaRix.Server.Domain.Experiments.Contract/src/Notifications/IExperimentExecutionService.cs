namespace SollaRix.Server.Domain.Experiments.Contract.Notifications;

/// <summary>
/// The execution control of experiments (start, stop, pause, resume, Lua during a run); reached
/// through the commands it handles.
/// </summary>
public interface IExperimentExecutionService;
