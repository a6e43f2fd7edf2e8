/*
 * Request data naming a source experiment, a required new name, an optional description and
 * duplicate identifier, and a test-cell flag.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public class DuplicateExperimentCommand : BaseCommand
{
    public required Guid ExperimentId { get; set; }
    public required string NewName { get; set; }
    public string? NewDescription { get; set; }
    public Guid? DuplicateId { get; set; }
    /// <summary>
    /// False when omitted.
    /// </summary>
    public bool WithTestCells { get; set; }
}
