/*
 * Validates a request to delete export folders. The folder path list must be present and
 * non-empty, and each entry in it must be non-empty.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using FluentValidation;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Integrations.Validators {
	public class DeleteExportFoldersIntegrationCommandValidator : ContextAbstractValidator<DeleteExportFoldersIntegrationCommand, DynamicValidationContext> {
		public DeleteExportFoldersIntegrationCommandValidator() {
			// WithMessage applies only to the NotEmpty check directly before it, so a null list
			// that fails NotNull gets FluentValidation's default message instead.
			RuleFor(x => x.FolderPaths)
				.NotNull()
				.NotEmpty()
				.WithMessage("At least one export folder path must be provided");

			// Each entry is checked on its own, so a single blank entry in an otherwise filled
			// list still fails, and it is reported against that entry's index.
			RuleForEach(x => x.FolderPaths)
				.NotEmpty()
				.WithMessage("Export folder path is required");
		}
	}
}
