/*
 * Command routed to the script aggregate carrying a new Name, exposed through the IScriptName
 * validator component interface.
 */
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

[BelongsToAggregate(typeof(Aggregate.ScriptAggregate))]
public class RenameScript : CommandBase, IScriptName
{
      public string Name { get; set; }
}
