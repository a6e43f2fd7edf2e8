/*
 * Request data for an experiment with an optional identifier, a name, an optional description and
 * optional first-group data.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class CreateOrUpdateExperimentCommand : BaseCommand
{
    public Guid? ExperimentId { get; init; }
    public string Name { get; set; }
    public string? Description { get; set; }

    /// <summary>
    /// Null when no first group is supplied.
    /// </summary>
    public CreateOrUpdateExperimentWithFirstGroup? FirstGroup { get; set; }
}
