/*
 * Command carrying a single series identifier, tagged for FieldListAggregate. Unlike the field
 * commands, it names a series rather than a field.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;

[BelongsToAggregateAttribute(typeof(FieldListAggregate))]
public class RemoveSeriesUsage : CommandBase, ISeriesId
{
    /// <summary>
    /// Guid.Empty when not set.
    /// </summary>
    public Guid SeriesId { get; set; }
}
