/*
 * Validates change-electrolyte commands by reusing the shared electrolyte rules, which receive a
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
    public class ChangeElectrolyteValidator : CommandValidator<ChangeElectrolyte>
    {
        public ChangeElectrolyteValidator(IReadModelReader<Electrolyte> electrolyteReader)
        {
            // Adds the generic electrolyte rules, typed for the change command and given the
            // injected reader.
            Include(new ElectrolyteValidator<ChangeElectrolyte>(electrolyteReader));
        }
    }
}
