/*
 * Command routed to the script aggregate carrying a Description string, exposed through the
 * IScriptDescription validator component interface.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

[BelongsToAggregate(typeof(Aggregate.ScriptAggregate))]
public class ChangeScriptDescription : CommandBase, IScriptDescription
{
      public string Description { get; set; }
}
