/*
 * Routes each temperature-controller and control-script command to its own validator and returns
 * that validator's result. There are two sets of overloads, one per command type in each set. The
 * overloads that take a list of entities wrap it in a new DynamicValidationContext and forward to
 * the overload that takes a context. The context overloads resolve the matching validator from the
 * Autofac container on every call and await its ValidateAsync. The container is the only shared
 * state, so each validator type must be registered before any call.
 */
using Autofac;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using FluentValidation.Results;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Chambers.Validators
{
	public class TemperatureControllerCommandValidatorCollection
	{
		/// <summary>
		/// Every ValidateAsync call resolves validators from this context, so the lifetime set at
		/// registration decides whether calls share a validator instance.
		/// </summary>
		private readonly IComponentContext _container;
		public TemperatureControllerCommandValidatorCollection(IComponentContext container)
		{
			_container = container;
		}

		/// <summary>
		/// Lists exactly the six validator types that the context overloads below resolve. Keep it
		/// in step with them: a new command overload needs its validator type added here too.
		/// </summary>
		public static Type[] GetRequiredValidatorTypes()
		{
			return new[]
			{
				typeof(CreateOrUpdateTemperatureControllerCommandValidator),
				typeof(CreateOrUpdateTemperatureControlScriptCommandValidator),
				typeof(DeleteChamberControlScriptCommandValidator),
				typeof(DeleteTemperatureControllerCommandValidator),
				typeof(DuplicateTemperatureControllerScriptCommandValidator),
				typeof(TemperatureControllerSetTemperatureSetPointCommandValidator),
			};
		}

		/// <summary>
		/// The compiler picks the overload from the command's static type. Passing a
		/// CreateOrUpdateTemperatureControllerCommand here always uses
		/// CreateOrUpdateTemperatureControllerCommandValidator.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(CreateOrUpdateTemperatureControllerCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<CreateOrUpdateTemperatureControllerCommandValidator>();
			// If resolution gives no instance, a plain Exception naming the full validator type is
			// thrown, so a null validator is never called.
			if (validator is null)
				throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.CreateOrUpdateTemperatureControllerCommandValidator");

			// Only the command and context reach the validator. The ValidationResult comes back
			// unchanged, and ConfigureAwait(false) lets the continuation run without the captured
			// synchronization context.
			return await validator.ValidateAsync(command, context).ConfigureAwait(false);
		}

		/// <summary>
		/// Follows the same resolve, check and validate steps as the overload above, for controller
		/// deletion.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(DeleteTemperatureControllerCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<DeleteTemperatureControllerCommandValidator>();
			if (validator is null)
				throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DeleteTemperatureControllerCommandValidator");

			return await validator.ValidateAsync(command, context).ConfigureAwait(false);
		}

		/// <summary>
		/// Follows the same steps for a set-point command. The rules that judge the set-point
		/// belong to the resolved validator, not to this class.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(TemperatureControllerSetTemperatureSetPointCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<TemperatureControllerSetTemperatureSetPointCommandValidator>();
			if (validator is null)
				throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.TemperatureControllerSetTemperatureSetPointCommandValidator");

			return await validator.ValidateAsync(command, context).ConfigureAwait(false);
		}

		/// <summary>
		/// Follows the same steps for creating or updating a control script.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(CreateOrUpdateTemperatureControlScriptCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<CreateOrUpdateTemperatureControlScriptCommandValidator>();
			if (validator is null)
				throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.CreateOrUpdateTemperatureControlScriptCommandValidator");

			return await validator.ValidateAsync(command, context).ConfigureAwait(false);
		}

		/// <summary>
		/// Follows the same steps for DeleteChamberControlScriptCommand, which this class pairs
		/// with DeleteChamberControlScriptCommandValidator.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(DeleteChamberControlScriptCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<DeleteChamberControlScriptCommandValidator>();
			if (validator is null)
				throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DeleteChamberControlScriptCommandValidator");

			return await validator.ValidateAsync(command, context).ConfigureAwait(false);
		}

		/// <summary>
		/// Follows the same steps for duplicating a controller script.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(DuplicateTemperatureControllerScriptCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default)
		{
			var validator = _container.Resolve<DuplicateTemperatureControllerScriptCommandValidator>();
			if (validator is null)
				throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DuplicateTemperatureControllerScriptCommandValidator");

			return await validator.ValidateAsync(command, context).ConfigureAwait(false);
		}

		/// <summary>
		/// Offers a shorter entry point for callers that hold only the entity list, not a prepared
		/// context.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(CreateOrUpdateTemperatureControllerCommand command, IList<object> entities, CancellationToken cancellationToken = default)
		{
			// A new context is built on each call and only Entities is set, so nothing from one
			// validation carries into the next. The list is assigned, not copied.
			DynamicValidationContext context = new DynamicValidationContext()
			{
				Entities = entities
			};

			// Forwards the token together with the new context, so the result is exactly what the
			// context overload returns for this command.
			return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Wraps the entities for a delete-controller command, the same way as the overload above.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(DeleteTemperatureControllerCommand command, IList<object> entities, CancellationToken cancellationToken = default)
		{
			DynamicValidationContext context = new DynamicValidationContext()
			{
				Entities = entities
			};

			return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Wraps the entities for a set-point command, the same way as the overload above.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(TemperatureControllerSetTemperatureSetPointCommand command, IList<object> entities, CancellationToken cancellationToken = default)
		{
			DynamicValidationContext context = new DynamicValidationContext()
			{
				Entities = entities
			};

			return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Wraps the entities for a create-or-update script command, the same way as the overload
		/// above.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(CreateOrUpdateTemperatureControlScriptCommand command, IList<object> entities, CancellationToken cancellationToken = default)
		{
			DynamicValidationContext context = new DynamicValidationContext()
			{
				Entities = entities
			};

			return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Wraps the entities for a delete-script command, the same way as the overload above.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(DeleteChamberControlScriptCommand command, IList<object> entities, CancellationToken cancellationToken = default)
		{
			DynamicValidationContext context = new DynamicValidationContext()
			{
				Entities = entities
			};

			return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Wraps the entities for a duplicate-script command, the last of the six list-based
		/// overloads.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(DuplicateTemperatureControllerScriptCommand command, IList<object> entities, CancellationToken cancellationToken = default)
		{
			DynamicValidationContext context = new DynamicValidationContext()
			{
				Entities = entities
			};

			return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
		}
	}
}
