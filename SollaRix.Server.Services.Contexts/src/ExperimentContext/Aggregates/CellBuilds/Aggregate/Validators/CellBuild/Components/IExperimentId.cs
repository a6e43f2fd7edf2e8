/*
 * Exposes an experiment Guid for commands. Events holds a same-named event interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface IExperimentId : ICommand
{
    Guid ExperimentId { get; set; }
}
