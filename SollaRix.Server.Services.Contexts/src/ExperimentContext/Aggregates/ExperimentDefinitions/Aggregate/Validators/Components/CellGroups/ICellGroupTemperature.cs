/*
 * Pairs a NominalTemperature double with a ControlTemperature flag on commands; each is set
 * independently, so neither constrains the other here.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface ICellGroupTemperature : ICommand
{
    Double NominalTemperature { get; set; }
    bool ControlTemperature { get; set; }
}
