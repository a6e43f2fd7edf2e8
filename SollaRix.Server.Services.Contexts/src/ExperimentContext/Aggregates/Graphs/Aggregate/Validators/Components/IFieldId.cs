/*
 * Identifies a field by two Guids, its FieldListId and its FieldId, together on commands.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

public interface IFieldId : ICommand
{
    Guid FieldListId { get; set; }
    Guid FieldId { get; set; }
}
