/*
 * Carries the new matchcode, description and picture string for an existing insulation sleeve
 * aggregate. Its aggregate attribute passes false, unlike the create command, which passes true.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Commands;

[BelongsToAggregate(typeof(InsulationSleeveAggregate), false)]
public class ChangeInsulationSleeve : CommandBase, IChangeMatchcodeAndDescription
{
    public string Base64Picture { get; set; }

    public string Matchcode { get; set; }
    public string Description { get; set; }
}
