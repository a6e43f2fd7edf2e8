/*
 * Routes validation of five script commands to their validators, resolving each one from the
 * Autofac container per call. Four of these commands use a DynamicValidationContext, either passed
 * in directly or built from an entity list. The move-to-position command uses its validator's own
 * nested context instead. That context carries the script id, the ids in the target group, the
 * group size and the script's current position, all worked out by the caller beforehand.
 * GetRequiredValidatorTypes lists the same five types the overloads resolve.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.References;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Integrations.Validators;

public class ScriptCommandValidatorCollection {
	private readonly IComponentContext _container;

	public ScriptCommandValidatorCollection(IComponentContext container) {
		_container = container;
	}

	/// <summary>
	/// Each type must be registered in the container, since Resolve throws for an unregistered
	/// type, and any new command overload needs its validator added here.
	/// </summary>
	public static Type[] GetRequiredValidatorTypes() {
		return new[] {
				typeof(DeleteExperimentScriptIntegrationCommandValidator),
				typeof(DuplicateScriptIntegrationCommandValidator),
				typeof(ImportScriptIntegrationCommandValidator),
				typeof(MoveExperimentScriptToPositionIntegrationCommandValidator),
				typeof(SetExperimentScriptStartTemperatureIntegrationCommandValidator),
			};
	}

	/// <summary>
	/// Resolves the validator on every call and awaits its ValidateAsync with the command and the
	/// caller's context.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(DeleteExperimentScriptIntegrationCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default) {
		var validator = _container.Resolve<DeleteExperimentScriptIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.DeleteExperimentScriptIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

	public async Task<ValidationResult> ValidateAsync(DuplicateScriptIntegrationCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default) {
		var validator = _container.Resolve<DuplicateScriptIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.DuplicateScriptIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

	public async Task<ValidationResult> ValidateAsync(ImportScriptIntegrationCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default) {
		var validator = _container.Resolve<ImportScriptIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.ImportScriptIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

	/// <summary>
	/// Takes the move validator's nested context instead of DynamicValidationContext, because its
	/// rules read ScriptId, ExistingScriptIds, ScriptCount and CurrentPosition rather than any
	/// entity list.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(
		MoveExperimentScriptToPositionIntegrationCommand command,
		MoveExperimentScriptToPositionIntegrationCommandValidator.MoveExperimentScriptToPositionIntegrationCommandValidationContext context,
		CancellationToken cancellationToken = default
	) {
		var validator = _container.Resolve<MoveExperimentScriptToPositionIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.MoveExperimentScriptToPositionIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}
	/// <summary>
	/// Follows the same resolve-and-validate steps for the start temperature command, whose
	/// validator declares no rules of its own.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(SetExperimentScriptStartTemperatureIntegrationCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default) {
		var validator = _container.Resolve<SetExperimentScriptStartTemperatureIntegrationCommandValidator>();
		if (validator is null) {
			throw new Exception("Missing validator global::SollaRix.Server.Domain.Integrations.Validators.SetExperimentScriptStartTemperatureIntegrationCommandValidator");
		}
		return await validator.ValidateAsync(command, context).ConfigureAwait(false);
	}

	/// <summary>
	/// Builds a new DynamicValidationContext around the caller's entity list, without copying it,
	/// and forwards to the matching context overload above.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(DeleteExperimentScriptIntegrationCommand command, IList<object> entities, CancellationToken cancellationToken = default) {
		DynamicValidationContext context = new DynamicValidationContext {
			Entities = entities
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}

	public async Task<ValidationResult> ValidateAsync(DuplicateScriptIntegrationCommand command, IList<object> entities, CancellationToken cancellationToken = default) {
		DynamicValidationContext context = new DynamicValidationContext {
			Entities = entities
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}

	public async Task<ValidationResult> ValidateAsync(ImportScriptIntegrationCommand command, IList<object> entities, CancellationToken cancellationToken = default) {
		DynamicValidationContext context = new DynamicValidationContext {
			Entities = entities
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}

	/// <summary>
	/// Packs the precomputed group facts into the nested context. The validator fails ScriptRef
	/// when scriptId is not in existingScriptIds, or, if it is, when currentPosition is -1; it
	/// fails Position outside 0 to scriptCount - 1. With scriptCount 3, positions 0, 1 and 2 pass,
	/// while 3 fails with "Position must be between 0 and 2". With scriptCount 0, every position
	/// fails and the message reads "between 0 and 0".
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(
		MoveExperimentScriptToPositionIntegrationCommand command,
		Guid scriptId,
		ISet<Guid> existingScriptIds,
		int scriptCount,
		int currentPosition,
		CancellationToken cancellationToken = default
	) {
		var context = new MoveExperimentScriptToPositionIntegrationCommandValidator.MoveExperimentScriptToPositionIntegrationCommandValidationContext {
			ScriptId = scriptId,
			ExistingScriptIds = existingScriptIds,
			ScriptCount = scriptCount,
			CurrentPosition = currentPosition
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}

	/// <summary>
	/// Entity-list form for the start temperature command, forwarding through a new
	/// DynamicValidationContext.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(SetExperimentScriptStartTemperatureIntegrationCommand command, IList<object> entities, CancellationToken cancellationToken = default) {
		DynamicValidationContext context = new DynamicValidationContext {
			Entities = entities
		};

		return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
	}
}
