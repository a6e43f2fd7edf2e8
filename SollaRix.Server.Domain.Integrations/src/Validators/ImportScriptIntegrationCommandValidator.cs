/*
 * Requires a script target and a file. When the file is present, its name must pass
 * IsFileNameConform and its content must be non-empty, decodable base64.
 */
using System;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Integrations.Validators;

public class ImportScriptIntegrationCommandValidator : ContextAbstractValidator<ImportScriptIntegrationCommand, DynamicValidationContext> {
	public ImportScriptIntegrationCommandValidator() {
		RuleFor(x => x.ScriptTarget)
			.NotNull()
			.WithMessage("Script target is required");

		RuleFor(x => x.File)
			.NotNull()
			.WithMessage("A file must be provided");

		// Without this guard, File.Name and File.ContentBase64 would be read from a null File; a
		// missing file is reported only by the rule above.
		When(x => x.File is not null, () => {
			RuleFor(x => x.File.Name)
				.IsFileNameConform();

			RuleFor(x => x.File.ContentBase64)
				.NotEmpty()
				.Must(IsValidBase64)
				.WithMessage("Content is not valid base64");
		});
	}

	private static bool IsValidBase64(string value) {
		// A missing value is already reported by NotEmpty.
		if (value is null) return true;
		// The buffer holds the ceiling of three quarters of the text length, which is the most
		// bytes base64 can decode to, so false means malformed input rather than a short buffer;
		// for example, 8 characters give (24 + 3) / 4 = 6 bytes.
		Span<byte> buffer = new Span<byte>(new byte[(value.Length * 3 + 3) / 4]);
		return Convert.TryFromBase64String(value, buffer, out _);
	}
}
