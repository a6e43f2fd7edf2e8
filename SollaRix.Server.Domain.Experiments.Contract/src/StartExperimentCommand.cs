/*
 * Command listing ExperimentToStart entries; the array is required, init-only, and the command
 * carries the experiment entity name.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract;

[EntityInformation(Name = ExperimentConstants.ExperimentEntityName)]
public class StartExperimentCommand : BaseCommand
{
    public required ExperimentToStart[] Experiments { get; init; }
}
