/*
 * Carries the matchcode, description and picture string for a new insulation sleeve aggregate. Its
 * aggregate attribute passes true, where the change and delete commands pass false.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Commands;

[BelongsToAggregate(typeof(InsulationSleeveAggregate), true)]
public class CreateInsulationSleeve : CommandBase, IChangeMatchcodeAndDescription
{
    public string Base64Picture { get; set; }

    public string Matchcode { get; set; }
    public string Description { get; set; }
}
