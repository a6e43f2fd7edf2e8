/*
 * Exposes RefId as a string rather than a Guid, so its format is not constrained here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

public interface IExperimentRefId:ICommand
{

    string RefId { get; set; }
}
