/*
 * Exposes a read-write MeasurementId Guid on commands implementing this interface.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

public interface IMeasurementId : ICommand
{
    Guid MeasurementId { get; set; }
}
