/*
 * Exposes the electrolyte volume as a decimal with no unit attached to the value.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface IElectrolyteVolume : ICommand
{
    decimal ElectrolyteVolume { get; set; }
}
