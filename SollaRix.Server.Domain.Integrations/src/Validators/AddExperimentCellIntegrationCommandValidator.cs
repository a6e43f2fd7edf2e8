/*
 * Validates AddExperimentCellIntegrationCommand against a DynamicValidationContext, but its
 * constructor registers no rules, so only what the ContextAbstractValidator base defines applies.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using FluentValidation;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Integrations.Validators {
	public class AddExperimentCellIntegrationCommandValidator : ContextAbstractValidator<AddExperimentCellIntegrationCommand, DynamicValidationContext> {
		public AddExperimentCellIntegrationCommandValidator() {
		}
	}
}
