/*
 * Validator for delete-electrolyte commands that adds no rules of its own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Commands;
using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Aggreagte.Validators
{
    [ComVisible(false)]
    public class DeleteElectrolyteValidator : CommandValidator<DeleteElectrolyte>
    {
        /// <summary>
        /// The body is empty, so no rules are included.
        /// </summary>
        public DeleteElectrolyteValidator()
        {
        }
    }
}
