/*
 * Validates DuplicateScriptIntegrationCommand against a DynamicValidationContext with no rules of
 * its own; ScriptCommandValidatorCollection resolves it from the container for this command.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using FluentValidation;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Integrations.Validators {
	public class DuplicateScriptIntegrationCommandValidator : ContextAbstractValidator<DuplicateScriptIntegrationCommand, DynamicValidationContext> {
		public DuplicateScriptIntegrationCommandValidator() {
		}
	}
}
