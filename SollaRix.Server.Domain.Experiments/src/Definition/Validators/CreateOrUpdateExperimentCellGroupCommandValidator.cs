/*
 * Validates a command that creates or renames a cell group of an experiment. The experiment id
 * must be present. The group name must pass the file-name check, be unique among the experiment's
 * other groups, and stay unchanged once any script execution refers to the group. Both name checks
 * read their collaborators from the validation context data. The uniqueness check uses an
 * Experiment already placed there, while the rename check loads the experiment itself through the
 * repository inside the shared transaction.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators;

public class CreateOrUpdateExperimentCellGroupCommandValidator : ContextAbstractValidator<CreateOrUpdateExperimentCellGroupCommand, DynamicValidationContext>
{
	public CreateOrUpdateExperimentCellGroupCommandValidator()
	{
		_ = RuleFor(x => x.ExperimentId)
			.NotNull()
			.NotEmpty();

		_ = RuleFor(x => x.CellGroupName)
			.IsFileNameConform()
			.CustomAsync(BeUniqueNameAsync)
			.CustomAsync(BeSameNameForExperimentWithExecutionsAsync);
	}

	/// <summary>
	/// Only an existing group can fail here. If no experiment is found, or it has no group with the
	/// command's ExperimentCellGroupId (as for a new group), nothing is reported.
	/// </summary>
	private async Task BeSameNameForExperimentWithExecutionsAsync(string name, ValidationContext<CreateOrUpdateExperimentCellGroupCommand> context, CancellationToken c)
	{
		CreateOrUpdateExperimentCellGroupCommand command = context.GetAncestorWithValueType<CreateOrUpdateExperimentCellGroupCommand>() ?? throw new ArgumentNullException(nameof(CreateOrUpdateExperimentCellGroupCommand) + " expected");
		SharedTransaction transaction = context.GetFromContextData<SharedTransaction>();
		IExperimentRepository experimentRepository = context.GetFromContextData<IExperimentRepository>();
		IExperimentScriptExecutionCrossDomainService scriptExecutionService = context.GetFromContextData<IExperimentScriptExecutionCrossDomainService>();
		Experiment experiment = await experimentRepository
			.LoadAsync(command.ExperimentId, transaction)
			.ConfigureAwait(false);
		if (experiment != null)
		{
			CellGroup group = experiment.Groups.FirstOrDefault(i => i.Id == command.ExperimentCellGroupId);
			if (group != null)
			{
				// Only executions pointing at this group count. A group named "Alpha" with one
				// execution rejects a rename to "Beta", while renaming a sibling group with no
				// executions passes.
				if ((await scriptExecutionService
							.LoadExecutionsAsync(new[] { experiment }, false, transaction)
							.ConfigureAwait(false))
							.Any(i => i.ExperimentCellGroupId == group.Id)
					&& group.Name != name)
				{
					context.AddFailure(context.PropertyPath, $"The name {group.Name} must be unchanged after scripts were executed.");
				}
			}
		}
	}

	/// <summary>
	/// Names are compared with string equality, so the match is exact and case-sensitive, with no
	/// trimming.
	/// </summary>
	private Task BeUniqueNameAsync(string name, ValidationContext<CreateOrUpdateExperimentCellGroupCommand> context, CancellationToken cancellationToken)
	{
		CreateOrUpdateExperimentCellGroupCommand command = context.GetAncestorWithValueType<CreateOrUpdateExperimentCellGroupCommand>() ?? throw new ArgumentNullException(nameof(CreateOrUpdateExperimentCellGroupCommand) + " expected");
		List<CellGroup> experimentGroups = context.GetFromContextData<Experiment>().Groups;
		// The group being updated is excluded by id, so resubmitting its current name passes. For
		// a new group whose id matches no existing group, every existing name counts.
		if (experimentGroups.Where(i => i.Id != command.ExperimentCellGroupId).Any(item => item.Name == command.CellGroupName))
		{
			context.AddFailure(context.PropertyPath, $"The provided name " + name + " already exists.");
		}

		return Task.CompletedTask;
	}
}
