/*
 * Exposes a read-write SeriesId Guid on commands implementing this interface.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

public interface ISeriesId : ICommand
{
    Guid SeriesId { get; set; }
}
