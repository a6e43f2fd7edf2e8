/*
 * Validates create-electrolyte commands by reusing the shared electrolyte rules, which receive a
 * read-model reader for electrolytes.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrolytes;
using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Aggreagte.Validators
{
    [ComVisible(false)]
    public class CreateElectrolyteValidator : CommandValidator<CreateElectrolyte>
    {
        public CreateElectrolyteValidator(IReadModelReader<Electrolyte> electrolyteReader)
        {
            // Adds the same shared rules the change validator uses, typed here for the create
            // command.
            Include(new ElectrolyteValidator<CreateElectrolyte>(electrolyteReader));
        }
    }
}
