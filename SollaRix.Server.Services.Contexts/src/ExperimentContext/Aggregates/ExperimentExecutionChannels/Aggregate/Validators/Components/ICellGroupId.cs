/*
 * Exposes a CellGroupId Guid that can be set only while the command object is being initialized.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

public interface ICellGroupId : ICommand
{
    Guid CellGroupId { get; init; }
}
