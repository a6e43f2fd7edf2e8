/*
 * Validator for FactoryResetCommand with no rules of its own, so RootPassword is not checked here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.FactoryReset.Validators
{
    public class FactoryResetValidator : CommandValidator<FactoryResetCommand>
    {
        public FactoryResetValidator() { }
    }
}
