/*
 * Validates ChangeInsulationSleeve commands by including the shared generic
 * InsulationSleeveValidator, built over the insulation sleeve read model reader, so change and
 * create commands are checked against the same rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.InsulationSleeves;
using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Aggregate.Validators
{
    /// <summary>
    /// Keeps this type hidden from COM.
    /// </summary>
    [ComVisible(false)]
    public class ChangeInsulationSleeveValidator : CommandValidator<ChangeInsulationSleeve>
    {
        public ChangeInsulationSleeveValidator(IReadModelReader<InsulationSleeve> insulationSleeveReader)
        {
            Include(new InsulationSleeveValidator<ChangeInsulationSleeve>(insulationSleeveReader));
        }
    }
}
