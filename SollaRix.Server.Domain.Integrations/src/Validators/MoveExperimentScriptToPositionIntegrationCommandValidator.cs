using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Commands.Validations;
using FluentValidation;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Domain.Integrations.Validators;

/// <summary>
/// Checks a move request against the group state the caller resolved beforehand. This validator
/// never queries that state itself.
/// </summary>
public class MoveExperimentScriptToPositionIntegrationCommandValidator : ContextAbstractValidator<MoveExperimentScriptToPositionIntegrationCommand, MoveExperimentScriptToPositionIntegrationCommandValidator.MoveExperimentScriptToPositionIntegrationCommandValidationContext> {
	public MoveExperimentScriptToPositionIntegrationCommandValidator() {
		// Validate that the script belongs to the specified group
		RuleFor(x => x.ScriptRef)
			.Custom((x, context) => {
				// Every value checked here comes from the root context. The ScriptRef value itself
				// is never inspected.
				MoveExperimentScriptToPositionIntegrationCommandValidationContext rootContext = GetRootContext(context);

				// Ensure the script exists and belongs to the specified group
				if (!rootContext.ExistingScriptIds.Contains(rootContext.ScriptId)) {
					context.AddFailure("scriptRef", "Script was not found in the selected group");
					// A script outside the group has no meaningful position, so the position check
					// is skipped to avoid a second failure.
					return;
				}

				// Ensure the script has a valid position in the group
				if (rootContext.CurrentPosition == -1) {
					context.AddFailure("scriptRef", "Script position could not be determined");
				}
			});

		RuleFor(x => x.Position)
			.Custom((position, context) => {
				MoveExperimentScriptToPositionIntegrationCommandValidationContext rootContext = GetRootContext(context);

				// The requested position must be within the bounds of available group members
				if (position < 0 || position >= rootContext.ScriptCount) {
					// The upper bound is clamped at 0 so an empty group reads "between 0 and 0".
					// With ScriptCount 0, every position fails.
					context.AddFailure("position", $"Position must be between 0 and {System.Math.Max(0, rootContext.ScriptCount - 1)}");
				}
			});
	}

	/// <summary>
	/// The caller fills this context. CurrentPosition uses -1 to mean the script could not be
	/// located.
	/// </summary>
	public class MoveExperimentScriptToPositionIntegrationCommandValidationContext : SollaRix.Server.Commands.Validations.IValidationContext {
		/// <summary>
		/// Resolved experiment script identifier.
		/// </summary>
		public required System.Guid ScriptId { get; init; }

		/// <summary>
		/// Ids of scripts currently belonging to the target group.
		/// </summary>
		public required ISet<System.Guid> ExistingScriptIds { get; init; }

		/// <summary>
		/// Number of scripts currently inside the target group.
		/// </summary>
		public required int ScriptCount { get; init; }

		/// <summary>
		/// Current position of the script inside the group, or -1 when not found.
		/// </summary>
		public required int CurrentPosition { get; init; }
	}
}
