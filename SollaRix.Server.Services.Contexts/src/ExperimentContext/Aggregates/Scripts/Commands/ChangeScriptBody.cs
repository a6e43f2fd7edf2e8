/*
 * Command for the script aggregate carrying Body as 16-bit values, its Hash and a ComposerId; the
 * init-only properties cannot change after object initialisation.
 */
using System;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

[BelongsToAggregate(typeof(Aggregate.ScriptAggregate))]
public class ChangeScriptBody : CommandBase, IScriptBody, IScriptHash
{
      public ushort[] Body { get; init; }
      public string Hash { get; init; }
      public Guid ComposerId { get; init; }
}
