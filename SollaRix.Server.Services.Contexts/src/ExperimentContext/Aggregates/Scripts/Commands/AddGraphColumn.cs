/*
 * Command routed to the script aggregate by its BelongsToAggregate attribute, carrying a
 * GraphColumnId that it exposes through the IGraphColumnId validator component interface.
 */
using System;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;

[BelongsToAggregate(typeof(Aggregate.ScriptAggregate))]
public class AddGraphColumn : CommandBase, IGraphColumnId
{
    public Guid GraphColumnId { get; set; }
}
