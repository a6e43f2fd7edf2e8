using SollaRix.Server.Contract.Infrastructure;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;

/// <summary>
/// Recorded when an asynchronous script copy completes; it carries no data.
/// </summary>
public class ScriptCopyAsyncFinished : EventBase
{

}
