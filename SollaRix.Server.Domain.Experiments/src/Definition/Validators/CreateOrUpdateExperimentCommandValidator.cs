/*
 * Validates a command that creates or updates an experiment, with most rules on its name. The name
 * must pass the file-name check and must not be used by another stored experiment. It must stay
 * unchanged once the experiment has any script execution, and, when it differs from the stored
 * name, must not match an existing experiment folder. All reads go through the repository, script
 * execution service and shared transaction carried by the nested validation context class. A first
 * cell group supplied with the command only has its name checked for file-name conformance.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators;

public class CreateOrUpdateExperimentCommandValidator : ContextAbstractValidator<CreateOrUpdateExperimentCommand, CreateOrUpdateExperimentCommandValidator.CreateOrUpdateExperimentCommandValidationContext>
{
	public CreateOrUpdateExperimentCommandValidator()
	{
		_ = RuleFor(x => x.Name)
			.IsFileNameConform()
			.CustomAsync(BeUniqueNameAsync)
			.CustomAsync(BeSameNameForExperimentWithExecutionsAsync)
			.CustomAsync(BeNoDirectoryOnFileSystemAsync);

		When(command => command.FirstGroup != null, () =>
		{
			// The first group is only available for creation
			_ = RuleFor(x => x.FirstGroup)
				.ChildRules(c =>
				{
					_ = c.RuleFor(g => g.CellGroupName)
						.IsFileNameConform();
				});
		});
	}

	/// <summary>
	/// Stored names are looked up with the submitted name trimmed, so " Foo " is searched as "Foo".
	/// A hit whose Id differs from the command's ExperimentId fails, so keeping an experiment's own
	/// name passes; the failure message quotes the untrimmed input.
	/// </summary>
	private async Task BeUniqueNameAsync(string name, ValidationContext<CreateOrUpdateExperimentCommand> context, CancellationToken cancellationToken)
	{
		CreateOrUpdateExperimentCommand command = context.GetAncestorWithValueType<CreateOrUpdateExperimentCommand>() ?? throw new ArgumentNullException(nameof(CreateOrUpdateExperimentCommand) + " expected");
		CreateOrUpdateExperimentCommandValidationContext rootContext = GetRootContext(context);
		SharedTransaction transaction = rootContext.Transaction;
		if ((
				await rootContext.ExperimentRepository
					.LoadAllByFieldValueAsync("Name", name?.Trim(), transaction)
					.ConfigureAwait(false))
			.Any(item => item.Id != command.ExperimentId))
		{
			context.AddFailure(context.PropertyPath, $"The provided name " + name + " already exists.");
		}
	}

	/// <summary>
	/// Unlike the cell-group check, any execution of the experiment blocks a rename, not only the
	/// executions of one group. When no experiment is loaded for the id, as on creation, the check
	/// is skipped.
	/// </summary>
	private async Task BeSameNameForExperimentWithExecutionsAsync(string name, ValidationContext<CreateOrUpdateExperimentCommand> context, CancellationToken cancellationToken)
	{
		CreateOrUpdateExperimentCommand command = context.GetAncestorWithValueType<CreateOrUpdateExperimentCommand>() ?? throw new ArgumentNullException(nameof(CreateOrUpdateExperimentCommand) + " expected");
		CreateOrUpdateExperimentCommandValidationContext rootContext = context.GetFromContextData<CreateOrUpdateExperimentCommandValidationContext>();
		SharedTransaction transaction = rootContext.Transaction;
		IExperimentRepository experimentRepository = rootContext.ExperimentRepository;
		IExperimentScriptExecutionCrossDomainService scriptExecutionService = rootContext.ExperimentScriptExecutionService;
		Definition.Models.Experiment experiment = await experimentRepository
			.LoadAsync(command.ExperimentId, transaction)
			.ConfigureAwait(false);
		if (experiment != null)
		{
			if ((await scriptExecutionService.LoadExecutionsAsync(new[] { experiment }, false, transaction)
				.ConfigureAwait(false)).Any() && experiment.Name != name)
			{
				context.AddFailure(context.PropertyPath, "The name " + experiment.Name + " must be unchanged after scripts were executed.");
			}
		}
	}

	/// <summary>
	/// Public and generic so it can run inside another validator's rules. The context must still
	/// yield a CreateOrUpdateExperimentCommand ancestor, otherwise it throws ArgumentNullException.
	/// </summary>
	public static async Task BeNoDirectoryOnFileSystemAsync<T>(string experimentName, ValidationContext<T> context, CancellationToken cancellationToken)
	{
		CreateOrUpdateExperimentCommand command = context.GetAncestorWithValueType<CreateOrUpdateExperimentCommand>() ?? throw new ArgumentNullException(nameof(CreateOrUpdateExperimentCommand) + " expected");
		CreateOrUpdateExperimentCommandValidationContext rootContext = context.GetFromContextData<CreateOrUpdateExperimentCommandValidationContext>();
		IExperimentScriptExecutionCrossDomainService experimentScriptExecutionService = rootContext.ExperimentScriptExecutionService;
		IExperimentRepository experimentRepository = rootContext.ExperimentRepository;
		SharedTransaction transaction = rootContext.Transaction;
		Definition.Models.Experiment originalExperiment = await experimentRepository.LoadAsync(command.ExperimentId, transaction).ConfigureAwait(false);
		// An unchanged name skips the folder check. Renaming "A" to "B" fails when a "B" folder
		// exists, while resubmitting "A" returns here without asking about folders.
		if (originalExperiment != null && originalExperiment.Name == experimentName)
		{
			return;
		}

		if ((await experimentScriptExecutionService.DoesExperimentFolderExistAsync(experimentName).ConfigureAwait(false)))
		{
			context.AddFailure(context.PropertyPath, "An experiment folder with the name " + experimentName + " already exists.");
		}
	}

	/// <summary>
	/// Carries the transaction and services that the name checks read. Because the properties are
	/// required and init-only, all three must be set when the context is created.
	/// </summary>
	public class CreateOrUpdateExperimentCommandValidationContext : SollaRix.Server.Commands.Validations.IValidationContext
	{
		public required SharedTransaction Transaction { get; init; }

		public required IExperimentRepository ExperimentRepository { get; init; }

		public required IExperimentScriptExecutionCrossDomainService ExperimentScriptExecutionService { get; init; }
	}
}
