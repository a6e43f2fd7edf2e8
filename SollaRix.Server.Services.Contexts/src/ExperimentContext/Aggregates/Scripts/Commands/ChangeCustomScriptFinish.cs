/*
 * Command routed to the script aggregate by its attribute, declaring no properties beyond
 * CommandBase.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

[BelongsToAggregate(typeof(Aggregate.ScriptAggregate))]
public class ChangeCustomScriptFinish : CommandBase
{

}
