/*
 * Exposes a read-write FieldListId Guid on commands implementing this interface, readable through
 * one type.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

public interface IFieldListId: ICommand
{
    Guid FieldListId { get; set; }
}
