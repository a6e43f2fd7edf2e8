/*
 * Exposes a MaterialId Guid and a Name string together on commands implementing this interface.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;

public interface ICellsComposition : ICommand
{
    Guid MaterialId { get; set; }
    string Name { get; set; }
}
