/*
 * Routes validation of the three experiment commands to their validators, resolving each one from
 * the Autofac container on every call. Each command has two ValidateAsync overloads. One takes a
 * ready DynamicValidationContext and does the work, and the other wraps a bare entity list in a
 * new context and forwards to the first. GetRequiredValidatorTypes returns exactly the three types
 * those overloads resolve.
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

public class ExperimentCommandValidatorCollection {
	/// <summary>
	/// This is the scope validators are resolved from; whether a resolved validator is shared or
	/// new per call depends on its registration, not on this class.
	/// </summary>
	private readonly IComponentContext _container;

	public ExperimentCommandValidatorCollection(IComponentContext container) {
		_container = container;
	}

	/// <summary>
	/// Keep this list in step with the overloads below. Resolve throws for a type the container has
	/// not registered, so each listed validator must be registered before any ValidateAsync call.
	/// </summary>
	public static Type[] GetRequiredValidatorTypes() {
		return new[] {
				typeof(CreateOrUpdateExperimentIntegrationCommandValidator),
				typeof(DeleteExperimentIntegrationCommandValidator),
				typeof(DuplicateExperimentIntegrationCommandValidator),
			};
	}

	/// <summary>
	/// Resolves the validator anew on each call, then awaits its ValidateAsync with the command and
	/// the caller's context; ConfigureAwait(false) avoids resuming on a captured synchronization
	/// context.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(CreateOrUpdateExperimentIntegrationCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default) {
		var validator = _container.Resolve<CreateOrUpdateExperimentIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.CreateOrUpdateExperimentIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

	public async Task<ValidationResult> ValidateAsync(DeleteExperimentIntegrationCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default) {
		var validator = _container.Resolve<DeleteExperimentIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.DeleteExperimentIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

	public async Task<ValidationResult> ValidateAsync(DuplicateExperimentIntegrationCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default) {
		var validator = _container.Resolve<DuplicateExperimentIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.DuplicateExperimentIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

	/// <summary>
	/// Builds a fresh DynamicValidationContext whose Entities refers to the caller's list, not a
	/// copy. It then forwards to the context overload above, which is chosen because context is
	/// typed DynamicValidationContext.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(CreateOrUpdateExperimentIntegrationCommand command, IList<object> entities, CancellationToken cancellationToken = default) {
		DynamicValidationContext context = new DynamicValidationContext {
			Entities = entities
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}

	public async Task<ValidationResult> ValidateAsync(DeleteExperimentIntegrationCommand command, IList<object> entities, CancellationToken cancellationToken = default) {
		DynamicValidationContext context = new DynamicValidationContext {
			Entities = entities
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}

	public async Task<ValidationResult> ValidateAsync(DuplicateExperimentIntegrationCommand command, IList<object> entities, CancellationToken cancellationToken = default) {
		DynamicValidationContext context = new DynamicValidationContext {
			Entities = entities
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}
}
