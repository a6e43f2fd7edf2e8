/*
 * Routes validation of DeleteExportFoldersIntegrationCommand to its validator, which is resolved
 * from the Autofac container on each call. One overload takes a ready DynamicValidationContext,
 * and the other builds one from a bare entity list and forwards to it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Integrations.Validators;

public class ExportCommandValidatorCollection {
	private readonly IComponentContext _container;

	public ExportCommandValidatorCollection(IComponentContext container) {
		_container = container;
	}

	/// <summary>
	/// Names the single validator type resolved below; it must be registered in the container,
	/// because Resolve throws for unregistered types.
	/// </summary>
	public static Type[] GetRequiredValidatorTypes() {
		return new[] {
				typeof(DeleteExportFoldersIntegrationCommandValidator),
			};
	}

	public async Task<ValidationResult> ValidateAsync(DeleteExportFoldersIntegrationCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default) {
		var validator = _container.Resolve<DeleteExportFoldersIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.DeleteExportFoldersIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

	/// <summary>
	/// Wraps the caller's entity list, by reference, in a new DynamicValidationContext and
	/// delegates to the overload above.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(DeleteExportFoldersIntegrationCommand command, IList<object> entities, CancellationToken cancellationToken = default) {
		DynamicValidationContext context = new DynamicValidationContext {
			Entities = entities
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}
}
