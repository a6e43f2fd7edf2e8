/*
 * Holds a list of experiment identifiers, sent with the entity name "Experiment".
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class DeleteExperimentCommand : BaseCommand
{
    /// <summary>
    /// Defaults to empty, so an unset list reads as zero identifiers rather than null.
    /// </summary>
    public Guid[] ExperimentIds { get; init; } = Array.Empty<Guid>();
}
